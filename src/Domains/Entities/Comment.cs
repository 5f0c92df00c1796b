using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Comment
    /// </summary>
    public  class Comment : DateAction
    {
        /// <summary>
        /// The id
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The content
        /// </summary>
        public string Content { get; set; }


        /// <summary>
        /// The user_id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The user
        /// </summary>
        public virtual User User { get; set; }

        /// <summary>
        /// The article_id
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// The article
        /// </summary>
        public virtual Article Article { get; set; }

        /// <summary>
        /// The CommentDocuments
        /// </summary>
        public ICollection<Document> CommentDocuments { get; set; }
        /// <summary>
        /// The Signalements
        /// </summary>
        public ICollection<Signalement> Signalements { get; set; }

        /// <summary>
        /// The LikeCommentaires
        /// </summary>
        public ICollection<LikeCommentaire> LikeCommentaires { get; set; }

        /// <summary>
        /// Comments belong to exactly one user and one article; both keys are non-nullable in the
        /// model except the string UserId.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Comment>()
                .HasOne(p => p.User)
                .WithMany(b => b.Comments)
                .HasForeignKey(p => p.UserId);

            // ArticleId is a non-nullable long, so the relation is required and every comment must
            // point to an article.
            modelBuilder.Entity<Comment>()
                .HasOne(p => p.Article)
                .WithMany(b => b.Comments)
                .HasForeignKey(p => p.ArticleId);
        }
    }
}
