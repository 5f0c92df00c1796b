using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A PDZ held by a user (User.Pdzs); only counted.
    /// </summary>
    public class Pdz
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Each PDZ belongs to one user, through the shadow key UserId.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<User>()
                .HasMany(u => u.Pdzs)
                .WithOne()
                .HasForeignKey("UserId")
                .IsRequired();
        }
    }
}
