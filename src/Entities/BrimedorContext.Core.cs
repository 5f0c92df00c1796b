using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Entities
{
    /// <summary>
    /// Constructor, date stamping and per-entity configuration of the context. Every table lives in
    /// the brimedor schema, next to the LH_* tables of the migrations.
    /// </summary>
    public partial class BrimedorContext
    {
        public BrimedorContext(DbContextOptions<BrimedorContext> options) : base(options)
        {
        }

        /// <summary>
        /// The code works in server local time (DateTime.Now), so dates are stored without time zone.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            StampDates();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            StampDates();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        /// <summary>
        /// Sets CreatedAt on new entities that have none and UpdatedAt on changed ones (DateAction).
        /// </summary>
        private void StampDates()
        {
            var now = DateTime.Now;
            foreach (var entry in ChangeTracker.Entries<DateAction>())
            {
                if (entry.State == EntityState.Added && entry.Entity.CreatedAt == default)
                    entry.Entity.CreatedAt = now;
                else if (entry.State == EntityState.Modified)
                    entry.Entity.UpdatedAt = now;
            }
        }

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder);

        partial void OnModelCreatingPartial(ModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("brimedor");

            User.OnModelCreating(modelBuilder);
            Article.OnModelCreating(modelBuilder);
            Comment.OnModelCreating(modelBuilder);
            Contributor.OnModelCreating(modelBuilder);
            Annotation.OnModelCreating(modelBuilder);
            AnnotationItem.OnModelCreating(modelBuilder);
            Document.OnModelCreating(modelBuilder);
            Follower.OnModelCreating(modelBuilder);
            Supporter.OnModelCreating(modelBuilder);
            Notification.OnModelCreating(modelBuilder);
            Signalement.OnModelCreating(modelBuilder);
            LikeCommentaire.OnModelCreating(modelBuilder);
            LikeAnnotationItem.OnModelCreating(modelBuilder);
            Vote.OnModelCreating(modelBuilder);
            ArticleTag.OnModelCreating(modelBuilder);
            Pdz.OnModelCreating(modelBuilder);
            ScheduledMail.OnModelCreating(modelBuilder);
        }
    }
}
