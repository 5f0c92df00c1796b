using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Annotation
    /// </summary>
    public  class Annotation : DateAction
    {
        /// <summary>
        /// The id
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// The annotation_id
        /// </summary>
        public string AnnotationId { get; set; }

        /// <summary>
        /// The annotation_text
        /// </summary>
        public string AnnotationText { get; set; }

     
        /// <summary>
        /// The article_id
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// The article
        /// </summary>
        public virtual Article Article { get; set; }


        /// <summary>
        /// The created_by
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// The creator
        /// </summary>
        public virtual User Creator { get; set; }


        /// <summary>
        /// The ICollection<AnnotationItem> AnnotationItems
        /// </summary>
        public  ICollection<AnnotationItem> AnnotationItems { get; set; }

        
        /// <summary>
        /// Called from the context model setup; each call sets one side of a relation, so the
        /// inverse navigation names must match those on Article, User and AnnotationItem.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Annotation>()
                .HasOne(p => p.Article)
                .WithMany(b => b.Annotations)
                .HasForeignKey(p => p.ArticleId);

            // CreatedBy is a string so that it matches the key type of User.
            modelBuilder.Entity<Annotation>()
                .HasOne(p => p.Creator)
                .WithMany(b => b.Annotations)
                .HasForeignKey(p => p.CreatedBy);

            // Same relation as AnnotationItem.OnModelCreating sets with its explicit key, so the
            // two configurations must agree.
            modelBuilder.Entity<Annotation>()
                .HasMany(c => c.AnnotationItems)
                .WithOne(e => e.Annotation);


        }

    }
}
