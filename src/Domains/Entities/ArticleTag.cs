using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Link between an article and one of its tags.
    /// </summary>
    public class ArticleTag
    {
        public long ArticleId { get; set; }

        public virtual Article Article { get; set; }

        public long TagId { get; set; }

        public virtual Tag Tag { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// Keyed by the pair, so an article carries a tag once.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ArticleTag>()
                .HasKey(t => new { t.ArticleId, t.TagId });

            modelBuilder.Entity<ArticleTag>()
                .HasOne(t => t.Article)
                .WithMany(a => a.Tags)
                .HasForeignKey(t => t.ArticleId);

            modelBuilder.Entity<ArticleTag>()
                .HasOne(t => t.Tag)
                .WithMany()
                .HasForeignKey(t => t.TagId);
        }
    }
}
