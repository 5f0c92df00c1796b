using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A report by a user (Signaleur) of a comment (CommentId) or an annotation item (AnnotationId) of
    /// an article. Contenu keeps the reported text once the reported object is gone.
    /// </summary>
    public class Signalement : DateAction
    {
        [Key]
        public long Id { get; set; }

        public long ArticleId { get; set; }

        public virtual Article Article { get; set; }

        public long? CommentId { get; set; }

        public long? AnnotationId { get; set; }

        /// <summary>
        /// The report this one follows up, if any.
        /// </summary>
        public long? ParentId { get; set; }

        /// <summary>
        /// Id of the reporting user.
        /// </summary>
        public string Signaleur { get; set; }

        public string Motif { get; set; }

        public string Contenu { get; set; }

        public ReportingReason RaisonSignalement { get; set; }

        public string AutreRaison { get; set; }

        public EtatSignalement State { get; set; } = EtatSignalement.EnAttente;

        public string CreatedBy { get; set; }

        public string LastModifiedBy { get; set; }

        public virtual TypeSignalement TypeSignalement { get; set; }

        /// <summary>
        /// A report goes with its article; deleting the reported comment, annotation or parent
        /// report keeps the report and clears the link.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Signalement>()
                .HasOne(s => s.Article)
                .WithMany()
                .HasForeignKey(s => s.ArticleId);

            modelBuilder.Entity<Signalement>()
                .HasOne<Comment>()
                .WithMany(c => c.Signalements)
                .HasForeignKey(s => s.CommentId)
                .OnDelete(DeleteBehavior.SetNull);

            // The reported annotation is an annotation item (the route passes the item's id).
            modelBuilder.Entity<Signalement>()
                .HasOne<AnnotationItem>()
                .WithMany(i => i.Signalements)
                .HasForeignKey(s => s.AnnotationId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Signalement>()
                .HasOne<Signalement>()
                .WithMany()
                .HasForeignKey(s => s.ParentId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Signalement>()
                .HasOne(s => s.TypeSignalement)
                .WithMany()
                .HasForeignKey("TypeSignalementId")
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
