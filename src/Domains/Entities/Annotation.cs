using Com.Brimedor.Domains.Enums;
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
        /// The slug of the annotated text
        /// </summary>
        public string Slug { get; set; }

        /// <summary>
        /// The IsHighlighted
        /// </summary>
        public bool IsHighlighted { get; set; }

        /// <summary>
        /// The card object
        /// </summary>
        public string CardObject { get; set; }

        /// <summary>
        /// The card charm
        /// </summary>
        public string CardCharm { get; set; }

        /// <summary>
        /// The card type
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// The side of the card the annotation is anchored to
        /// </summary>
        public CardPositionType CardPosition { get; set; }

        /// <summary>
        /// The offset from the top side
        /// </summary>
        public double? CardTop { get; set; }

        /// <summary>
        /// The offset from the right side
        /// </summary>
        public double? CardRight { get; set; }

        /// <summary>
        /// The offset from the bottom side
        /// </summary>
        public double? CardBottom { get; set; }

        /// <summary>
        /// The offset from the left side
        /// </summary>
        public double? CardLeft { get; set; }

        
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

            modelBuilder.Entity<Annotation>().ToTable("LH_ANNOTATION", "brimedor");
            modelBuilder.Entity<Annotation>().Property(p => p.Id).HasColumnName("id");

        }

    }
}
