using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// AnnotationItem
    /// </summary>
    public  class AnnotationItem : DateAction
    {
        /// <summary>
        /// The id
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The annotation_id
        /// </summary>
        public long AnnotationId { get; set; }

        /// <summary>
        /// The annotation
        /// </summary>
        public virtual Annotation Annotation { get; set; }

        /// <summary>
        /// The user_id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The user
        /// </summary>
        public virtual User User { get; set; }

        /// <summary>
        /// The content
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The Status
        /// </summary>
        public Status Status { get; set; } = Status.On;

        /// <summary>
        /// The ICollection<LikeAnnotationItem> LikeAnnotationItems
        /// </summary>
        public  ICollection<LikeAnnotationItem> LikeAnnotationItems { get; set; }

        /// <summary>
        /// The ICollection<Document> AnnotationItemDocuments
        /// </summary>
        public ICollection<Document> AnnotationItemDocuments { get; set; }

        /// <summary>
        /// The ICollection<Signalement> Signalements
        /// </summary>
        public ICollection<Signalement> Signalements { get; set; }


        /// <summary>
        /// Links each item to its parent annotation and to the user who wrote it.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // AnnotationId here is the long key of Annotation, unlike the string AnnotationId
            // field on Annotation itself.
            modelBuilder.Entity<AnnotationItem>()
                .HasOne(p => p.Annotation)
                .WithMany(b => b.AnnotationItems)
                .HasForeignKey(p => p.AnnotationId);

            // UserId is a string so that it matches the key type of User.
            modelBuilder.Entity<AnnotationItem>()
                .HasOne(p => p.User)
                .WithMany(b => b.AnnotationItems)
                .HasForeignKey(p => p.UserId);

           
        }
    }
}
