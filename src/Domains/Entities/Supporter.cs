/*
 * Records one support payment made for an article, tied to the article by ArticleId.
 * OnModelCreating is called by BrimedorContext while it builds its model. It declares the
 * one-to-many link from Article.Supporters to these rows.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A payment supporting an article; PaymentId is the payment provider's intent id.
    /// </summary>
    public class Supporter : DateAction
    {
        [Key]
        public long Id { get; set; }

        public long ArticleId { get; set; }

        public int Amount { get; set; }

        public string CreatedBy { get; set; }

        public string PaymentId { get; set; }

        public string PaymentType { get; set; }

        public string PaymentCurrency { get; set; }

        public PaymentMethod PaymentMethode { get; set; }

        public PaymentStatus PaymentStatus { get; set; }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // HasOne with no navigation argument gives Supporter no article property, so a payment
            // reaches its article only through ArticleId or that article's Supporters collection.
            modelBuilder.Entity<Supporter>()
                .HasOne<Article>()
                .WithMany(a => a.Supporters)
                .HasForeignKey(s => s.ArticleId);
        }
    }
}
