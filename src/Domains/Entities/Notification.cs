/*
 * Defines a notification row with its recipient and its optional subjects, and configures what
 * happens to each subject link when that subject is deleted. The static OnModelCreating only takes
 * effect when the context's model building calls it.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A notification addressed to one user (UserId), optionally about an article, a comment, a
    /// document, a transaction or another user.
    /// </summary>
    public class Notification : DateAction
    {
        [Key]
        public long Id { get; set; }

        public string Code { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public NotificationType Type { get; set; }

        public bool IsRead { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// The recipient.
        /// </summary>
        public string UserId { get; set; }

        public virtual User User { get; set; }

        /// <summary>
        /// This is a second user the notification concerns, separate from the recipient UserId;
        /// both keys point at User.
        /// </summary>
        public string SubscribedUserId { get; set; }

        public virtual User SubscribedUser { get; set; }

        /// <summary>
        /// These subject keys are nullable because SetNull in OnModelCreating clears them when the
        /// subject is deleted.
        /// </summary>
        public long? ArticleId { get; set; }

        public virtual Article Article { get; set; }

        public long? CommentId { get; set; }

        public virtual Comment Comment { get; set; }

        public long? DocumentId { get; set; }

        public virtual Document Document { get; set; }

        public long? TransactionId { get; set; }

        public virtual Transaction Transaction { get; set; }

        /// <summary>
        /// The recipient relation is set in the context; deleting what a notification is about
        /// keeps the notification and clears the link.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // With NoAction, the database neither cascades nor clears the key. A row still
            // referencing the deleted user makes that delete fail in the database.
            modelBuilder.Entity<Notification>()
                .HasOne(n => n.SubscribedUser)
                .WithMany()
                .HasForeignKey(n => n.SubscribedUserId)
                .OnDelete(DeleteBehavior.NoAction);

            // Only Article gets a back-collection (Notifications); the comment, document and
            // transaction relations below are one-sided.
            modelBuilder.Entity<Notification>()
                .HasOne(n => n.Article)
                .WithMany(a => a.Notifications)
                .HasForeignKey(n => n.ArticleId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Notification>()
                .HasOne(n => n.Comment)
                .WithMany()
                .HasForeignKey(n => n.CommentId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Notification>()
                .HasOne(n => n.Document)
                .WithMany()
                .HasForeignKey(n => n.DocumentId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Notification>()
                .HasOne(n => n.Transaction)
                .WithMany()
                .HasForeignKey(n => n.TransactionId)
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
