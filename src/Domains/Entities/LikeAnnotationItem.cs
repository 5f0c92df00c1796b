/*
 * Records one user's like of one annotation item, with a flag for a like that has been withdrawn,
 * and configures its two relations.
 */
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A user's like of an annotation item.
    /// </summary>
    public class LikeAnnotationItem : DateAction
    {
        [Key]
        public long Id { get; set; }

        public long AnnotationItemId { get; set; }

        public string UserId { get; set; }

        public virtual User User { get; set; }

        /// <summary>
        /// Set when the like has been withdrawn.
        /// </summary>
        public bool IsDeleted { get; set; }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The entity has no navigation to the item. The item reaches its likes through
            // LikeAnnotationItems, linked by AnnotationItemId.
            modelBuilder.Entity<LikeAnnotationItem>()
                .HasOne<AnnotationItem>()
                .WithMany(i => i.LikeAnnotationItems)
                .HasForeignKey(l => l.AnnotationItemId);

            // The User side gets no back-collection, because WithMany() is left empty.
            modelBuilder.Entity<LikeAnnotationItem>()
                .HasOne(l => l.User)
                .WithMany()
                .HasForeignKey(l => l.UserId);
        }
    }
}
