using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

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
        /// The name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The commentary
        /// </summary>
        public string Commentary { get; set; }

        /// <summary>
        /// The url of the attached file
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The ICollection<Comment> Comments
        /// </summary>
        public ICollection<Comment> Comments { get; set; }

        /// <summary>
        /// Likes among the loaded LikeAnnotationItems
        /// </summary>
        [NotMapped]
        public List<LikeAnnotationItem> Likes => LikeAnnotationItems?.Where(l => !l.IsDeleted).ToList();

        /// <summary>
        /// Withdrawn likes among the loaded LikeAnnotationItems
        /// </summary>
        [NotMapped]
        public List<LikeAnnotationItem> Dislikes => LikeAnnotationItems?.Where(l => l.IsDeleted).ToList();

        /// <summary>
        /// Number of likes
        /// </summary>
        [NotMapped]
        public int NbLike => Likes?.Count ?? 0;

        /// <summary>
        /// Number of withdrawn likes
        /// </summary>
        [NotMapped]
        public int NbDislike => Dislikes?.Count ?? 0;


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
                .HasForeignKey(p => p.AnnotationId)
                .HasConstraintName("FK_lh_annotation_item_lh_article_annotation_id");

            modelBuilder.Entity<AnnotationItem>().ToTable("LH_ANNOTATION_ITEM", "brimedor");
            modelBuilder.Entity<AnnotationItem>().Property(p => p.Id).HasColumnName("id");
            modelBuilder.Entity<AnnotationItem>().Property(p => p.AnnotationId).HasColumnName("id_annotation");

            // UserId is a string so that it matches the key type of User.
            modelBuilder.Entity<AnnotationItem>()
                .HasOne(p => p.User)
                .WithMany(b => b.AnnotationItems)
                .HasForeignKey(p => p.UserId);

           
        }
    }
}
