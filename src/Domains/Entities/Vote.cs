using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A user's vote on an article (CausesId). Status marks a counted vote, whose NbVote and
    /// NbApprovedVote add to the article's totals.
    /// </summary>
    public class Vote : DateAction
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The article voted on.
        /// </summary>
        public long CausesId { get; set; }

        public bool Aproved { get; set; }

        public string Comment { get; set; }

        public string UserId { get; set; }

        public string CreatedBy { get; set; }

        public bool Status { get; set; }

        public int NbVote { get; set; }

        public int NbApprovedVote { get; set; }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Vote>()
                .HasOne<Article>()
                .WithMany(a => a.Votes)
                .HasForeignKey(v => v.CausesId);
        }
    }
}
