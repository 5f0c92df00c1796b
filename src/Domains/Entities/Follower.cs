using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A user following an article.
    /// </summary>
    public class Follower : DateAction
    {
        [Key]
        public long Id { get; set; }

        public long ArticleId { get; set; }

        /// <summary>
        /// The following user.
        /// </summary>
        public string UserId { get; set; }

        public virtual User User { get; set; }

        /// <summary>
        /// A second user id the row refers to; article follows leave it empty.
        /// </summary>
        public string FollowerId { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// The row belongs to its article and to the following user.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Follower>()
                .HasOne<Article>()
                .WithMany(a => a.Followers)
                .HasForeignKey(f => f.ArticleId);

            modelBuilder.Entity<Follower>()
                .HasOne(f => f.User)
                .WithMany(u => u.FollowerUsers)
                .HasForeignKey(f => f.UserId);
        }
    }
}
