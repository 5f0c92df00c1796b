using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A user's like or dislike of a comment; one row per user and comment.
    /// </summary>
    public class LikeCommentaire : DateAction
    {
        [Key]
        public long Id { get; set; }

        public long CommentId { get; set; }

        /// <summary>
        /// Id of the user who likes or dislikes.
        /// </summary>
        public string CreatedBy { get; set; }

        public virtual User User { get; set; }

        public bool AddMyLike { get; set; }

        public bool AddMyDisLike { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Maps onto brimedor.LH_LIKE_COMMENTAIRE, whose comment column is idcommentaire
        /// (migrations LH_* and brimedor_Signalement_modele).
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<LikeCommentaire>(e =>
            {
                e.ToTable("LH_LIKE_COMMENTAIRE", "brimedor");
                e.Property(l => l.Id).HasColumnName("id");
                e.Property(l => l.CommentId).HasColumnName("idcommentaire");

                e.HasOne<Comment>()
                    .WithMany(c => c.LikeCommentaires)
                    .HasForeignKey(l => l.CommentId);

                e.HasOne(l => l.User)
                    .WithMany()
                    .HasForeignKey(l => l.CreatedBy);

                e.HasIndex(l => new { l.CommentId, l.CreatedBy })
                    .IsUnique()
                    .HasDatabaseName("IX_LH_LIKE_COMMENTAIRE_idcommentaire");
            });
        }
    }
}
