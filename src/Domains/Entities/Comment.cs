using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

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
        public ICollection<Document> CommentDocuments { get; set; } = new List<Document>();
        /// <summary>
        /// The Signalements
        /// </summary>
        public ICollection<Signalement> Signalements { get; set; }

        /// <summary>
        /// The LikeCommentaires
        /// </summary>
        public ICollection<LikeCommentaire> LikeCommentaires { get; set; }

        /// <summary>
        /// The Status
        /// </summary>
        public Status Status { get; set; } = Status.On;

        /// <summary>
        /// The IsDeleted
        /// </summary>
        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// The parent comment id, null for a top-level comment
        /// </summary>
        public long? ParentId { get; set; }

        /// <summary>
        /// The parent comment
        /// </summary>
        public virtual Comment Parent { get; set; }

        /// <summary>
        /// The replies
        /// </summary>
        public ICollection<Comment> Replies { get; set; }

        /// <summary>
        /// The annotation item the comment is about, if any
        /// </summary>
        public long? AnnotationItemId { get; set; }

        /// <summary>
        /// The annotation item
        /// </summary>
        public virtual AnnotationItem AnnotationItem { get; set; }

        /// <summary>
        /// Likes among the loaded LikeCommentaires
        /// </summary>
        [NotMapped]
        public List<LikeCommentaire> Likes => LikeCommentaires?.Where(l => l.AddMyLike).ToList();

        /// <summary>
        /// Dislikes among the loaded LikeCommentaires
        /// </summary>
        [NotMapped]
        public List<LikeCommentaire> Dislikes => LikeCommentaires?.Where(l => l.AddMyDisLike).ToList();

        /// <summary>
        /// Number of likes not withdrawn
        /// </summary>
        [NotMapped]
        public int NbLike => Likes?.Count(l => !l.IsDeleted) ?? 0;

        /// <summary>
        /// Number of dislikes not withdrawn
        /// </summary>
        [NotMapped]
        public int NbDislike => Dislikes?.Count(l => !l.IsDeleted) ?? 0;

        /// <summary>
        /// The first of the loaded CommentDocuments
        /// </summary>
        [NotMapped]
        public Document Attachment => CommentDocuments?.FirstOrDefault();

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

            // The table and the parent column are those of the LH_* migrations; deleting a comment
            // deletes its replies (LH_Contributor_modele).
            modelBuilder.Entity<Comment>().ToTable("LH_COMMENTAIRE", "brimedor");
            modelBuilder.Entity<Comment>().Property(p => p.Id).HasColumnName("id");
            modelBuilder.Entity<Comment>()
                .HasOne(p => p.Parent)
                .WithMany(b => b.Replies)
                .HasForeignKey(p => p.ParentId)
                .HasConstraintName("FK_lh_commentaire_lh_commentaire_idcommentaire_parent")
                .OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<Comment>().Property(p => p.ParentId).HasColumnName("idcommentaire_parent");

            // Sources of a comment, through LH_SOURCE_COMMENTAIRE (BrimeDor_comment_sources).
            modelBuilder.Entity<Comment>()
                .HasMany(p => p.CommentDocuments)
                .WithMany(d => d.Comments)
                .UsingEntity<Dictionary<string, object>>(
                    "LH_SOURCE_COMMENTAIRE",
                    r => r.HasOne<Document>().WithMany().HasForeignKey("id_source")
                        .HasConstraintName("FK_lh_source_commentaire_lh_source_id"),
                    l => l.HasOne<Comment>().WithMany().HasForeignKey("id_commentaire")
                        .HasConstraintName("FK_lh_source_commentaire_lh_commentaire_id"),
                    j =>
                    {
                        j.ToTable("LH_SOURCE_COMMENTAIRE", "brimedor");
                        j.HasKey("id_commentaire", "id_source");
                    });
        }
    }
}
