using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A stored file or link (source) of an article, a comment, a contribution or an annotation item.
    /// Source is where the content lives (uploaded URL), Path its local file name.
    /// </summary>
    public class Document : DateAction
    {
        [Key]
        public long Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Reference { get; set; }

        public string Source { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }

        public string Path { get; set; }

        public string OldPath { get; set; }

        public string Extension { get; set; }

        public string MimeType { get; set; }

        public string Domain { get; set; }

        public string Thumbnail { get; set; }

        public long Size { get; set; }

        public bool IsOnline { get; set; }

        /// <summary>
        /// The article the document belongs to (Article.ArticleDocuments).
        /// </summary>
        public long? IdArticle { get; set; }

        /// <summary>
        /// Id of the user who added the document.
        /// </summary>
        public string CreatedBy { get; set; }

        public virtual User User { get; set; }

        public string LastModifiedBy { get; set; }

        /// <summary>
        /// Comments the document is a source of (Comment.CommentDocuments).
        /// </summary>
        public ICollection<Comment> Comments { get; set; }

        /// <summary>
        /// Maps onto brimedor.LH_SOURCE (key id). Removing the owner of a document keeps the document
        /// and clears the link.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Document>(e =>
            {
                e.ToTable("LH_SOURCE", "brimedor");
                e.Property(d => d.Id).HasColumnName("id");

                e.HasOne(d => d.User)
                    .WithMany()
                    .HasForeignKey(d => d.CreatedBy);
            });

            modelBuilder.Entity<Article>()
                .HasMany(a => a.ArticleDocuments)
                .WithOne()
                .HasForeignKey(d => d.IdArticle)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<Contributor>()
                .HasMany(c => c.ContributorDocuments)
                .WithOne()
                .HasForeignKey("ContributorId")
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<AnnotationItem>()
                .HasMany(i => i.AnnotationItemDocuments)
                .WithOne()
                .HasForeignKey("AnnotationItemId")
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
