/*
 * Entity Framework Core context with one DbSet per stored entity, plus relationships and unique
 * indexes that the conventions would not set. OnModelCreating gives NoAction delete to three
 * links: notifications to their user, password-reset tokens to their user, and comments to their
 * annotation item. Deleting the parent is therefore not cascaded to those rows by the model. It
 * also adds unique indexes on the document URL and on the (UserId, AnnotationId) pair of
 * annotation items, then calls OnModelCreatingPartial.
 */
using Com.Brimedor.Domains.Entities;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Entities
{
    public partial class BrimedorContext : DbContext
    {
        public DbSet<ScheduledMail> ScheduledMails { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Theme> Themes { get; set; }
        public DbSet<Article> Articles { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Follower> Followers { get; set; }
        public DbSet<Contributor> Contributors { get; set; }
        public DbSet<Document> Documents { get; set; }
        public DbSet<Supporter> Supporters { get; set; }
        public DbSet<Notification> Notifications { get; set; }
        public DbSet<Annotation> Annotations { get; set; }
        public DbSet<AnnotationItem> AnnotationItems { get; set; }
        public DbSet<Signalement> Signalements { get; set; }
        public DbSet<LikeCommentaire> LikeCommentaires { get; set; }
        public DbSet<LikeAnnotationItem> LikeAnnotationItems { get; set; }
        public DbSet<Vote> Votes { get; set; }
        public DbSet<Resource> Resources { get; set; }
        public DbSet<PasswordResetToken> PasswordResetTokens { get; set; }
        /// <summary>
        /// EF Core calls this once while building the model; each fluent call below adds to what
        /// the DbSet properties and conventions have already discovered.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            //lien one to many : notification-user
            modelBuilder.Entity<Notification>()
              .HasOne(e => e.User)
              .WithMany(e => e.Notifications)
              .HasForeignKey(e => e.UserId)
              .OnDelete(DeleteBehavior.NoAction);

            //lien one to many : PasswordResetToken-user
            modelBuilder.Entity<PasswordResetToken>()
              .HasOne(e => e.User)
              .WithMany(e => e.PasswordResetTokens)
              .HasForeignKey(e => e.UserId)
              .OnDelete(DeleteBehavior.NoAction);

            //index unique sur l'url des documents
            modelBuilder.Entity<Document>()
            .HasIndex(u => u.Url)
            .IsUnique();

            //index unique sur le couple (userId et annotationId) d'un élément d'annotation
            modelBuilder.Entity<AnnotationItem>()
            .HasIndex(u => new { u.UserId, u.AnnotationId })
            .IsUnique();

            //lien one to many : annotationItem-comment
            modelBuilder.Entity<Comment>()
              .HasOne(e => e.AnnotationItem)
              .WithMany(e => e.Comments)
              .HasForeignKey(e => e.AnnotationItemId)
              .OnDelete(DeleteBehavior.NoAction);

            // Runs after every relationship and index above is set, so configuration applied there
            // can build on or override them.
            OnModelCreatingPartial(modelBuilder);
        }
    }
}
