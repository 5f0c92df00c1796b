using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Contributor
    /// </summary>
    public  class Contributor : DateAction
    {
        /// <summary>
        /// the id
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The user_id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The user
        /// </summary>
        public User User { get; set; }
        /// <summary>
        /// The article_id
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// The article
        /// </summary>
        public Article Article { get; set; }

        /// <summary>
        /// The Status (waiting for the owner acceptance)
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// The resource
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// The fullname
        /// </summary>
        public string Fullname { get; set; }

        /// <summary>
        /// The email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The links
        /// </summary>
        public IList<string> Links { get; set; }


        /// <summary>
        /// The ContributorDocuments
        /// </summary>
        public ICollection<Document> ContributorDocuments { get; set; } = new List<Document>();

        /// <summary>
        /// The serie
        /// </summary>
        public string Serie { get; set; }

        /// <summary>
        /// The surname
        /// </summary>
        public string Surname { get; set; }

        /// <summary>
        /// The IsDeleted
        /// </summary>
        public bool IsDeleted { get; set; } = false;
        /// <summary>
        /// Contributor links a user and an article; neither navigation is virtual, so lazy loading,
        /// if enabled, does not apply here.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {

            // UserId is a string matching the User key type, and a null value leaves the
            // contributor without a linked user.
            modelBuilder.Entity<Contributor>()
                .HasOne(p => p.User)
                .WithMany(b => b.Contributors)
                .HasForeignKey(p => p.UserId);

            // ArticleId is a non-nullable long, so every contribution must belong to an article.
            modelBuilder.Entity<Contributor>()
                .HasOne(p => p.Article)
                .WithMany(b => b.Contributors)
                .HasForeignKey(p => p.ArticleId);
        }
    }
}
