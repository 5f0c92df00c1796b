using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Article
    /// </summary>
    public  class Article : DateAction
    {
        /// <summary>
        /// The id
        /// </summary>
        [Key]
        public long Id { get; set; }

        ///<summary>
        /// The title
        /// </summary>
        public string Title { get; set; }
         
        /// <summary>
        /// The cover_image
        /// </summary>
        public string CoverImage { get; set; }

        /// <summary>
        /// The description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The title_draft
        /// </summary>
        public string TitleDraft { get; set; }

        /// <summary>
        /// The cover_image_draft
        /// </summary>
        public string CoverImageDraft { get; set; }

        /// <summary>
        /// The description_draft
        /// </summary>
        public string DescriptionDraft { get; set; }

        /// <summary>
        /// The funding_amount
        /// </summary>
        public float FundingAmount { get; set; }

        /// <summary>
        /// The funding_collected
        /// </summary>
        public float FundingCollected { get; set; }

        /// <summary>
        /// The Status
        /// </summary>
        public Status Status { get; set; } = Status.On;

        /// <summary>
        /// The owner
        /// </summary>
        public virtual User Owner { get; set; }

        /// <summary>
        /// The owner_id
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// The ProposalId
        /// </summary>
        public string ProposalId { get; set; }

        /// <summary>
        /// The any description of a proposal
        /// </summary>
        public string DescriptionProposition { get; set; }

        /// <summary>
        /// The TokenId
        /// </summary>
        public long? TokenId { get; set; }

        /// <summary>
        /// The TokenUri
        /// </summary>
        public string TokenUri { get; set; }


        /// <summary>
        /// The start_date
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The ICollection<Comment> Comments
        /// </summary>
        public ICollection<Comment> Comments { get; set; }

        /// <summary>
        /// The ICollection<Follower> Followers
        /// </summary>
        public ICollection<Follower> Followers { get; set; }

        /// <summary>
        /// The ICollection<Contributor> Contributors
        /// </summary>
        public ICollection<Contributor> Contributors { get; set; }

        /// <summary>
        /// The ICollection<Supporter> Supporters
        /// </summary>
        public ICollection<Supporter> Supporters { get; set; }

        /// <summary>
        /// The ICollection<Notification> Notifications
        /// </summary>
        public  ICollection<Notification> Notifications { get; set; }

        /// <summary>
        /// The ICollection<Annotation> Annotations
        /// </summary>
        public  ICollection<Annotation> Annotations { get; set; }

        /// <summary>
        /// The theme_id
        /// </summary>
        public long? ThemeId { get; set; }

        /// <summary>
        /// The theme
        /// </summary>
        public virtual Theme Theme { get; set; }

        /// <summary>
        /// The Regime
        /// </summary>
        public Regime? Regime { get; set; }

        /// <summary>
        /// The IsFundingRequest
        /// </summary>
        public bool IsFundingRequest { get; set; } = false;

        /// <summary>
        /// Starts false so a voting reminder is sent at most once per article, as long as the
        /// sender sets it after sending.
        /// </summary>
        public bool RemindVotingSent { get; set; } = false;

        /// <summary>
        /// The Format
        /// </summary>
        public List<Format> Formats { get; set; }
        /// <summary>
        /// The Other Format field
        /// </summary>
        public string OtherFormat { get; set; }
        /// <summary>
        /// The Resource
        /// </summary>
        public List<string> Resources { get; set; }
        /// <summary>
        /// The Other Resource field
        /// </summary>
        public string OtherResource { get; set; }

        /// <summary>
        /// The VideoUrl field
        /// </summary>
        public string VideoUrl { get; set; }
        /// <summary>
        /// The AudioUrl field
        /// </summary>
        public string AudioUrl { get; set; }
        /// <summary>
        /// Configured from Document's and Vote's OnModelCreating (Document.IdArticle, Vote.CausesId).
        /// </summary>
        public ICollection<Document> ArticleDocuments { get; set; }
        public ICollection<Vote> Votes { get; set; }

        /// <summary>
        /// The Category
        /// </summary>
        public ArticleCategory Category { get; set; }

        /// <summary>
        /// Id of the user who last changed the article
        /// </summary>
        public string LastModifiedBy { get; set; }

        /// <summary>
        /// Set when the article has been rejected once
        /// </summary>
        public bool IsReject { get; set; } = false;

        /// <summary>
        /// Set once the article may be put to the vote
        /// </summary>
        public bool IsReadyForVoting { get; set; } = false;

        /// <summary>
        /// The voting session the article is in
        /// </summary>
        public long? IdSession { get; set; }

        /// <summary>
        /// The voting session
        /// </summary>
        public virtual VotingSession VotingSession { get; set; }

        /// <summary>
        /// The proposal (ProposalId)
        /// </summary>
        public virtual Proposal Proposal { get; set; }

        /// <summary>
        /// The ICollection<ArticleTag> Tags
        /// </summary>
        public ICollection<ArticleTag> Tags { get; set; }

        /// <summary>
        /// Likes of the loaded comments
        /// </summary>
        [NotMapped]
        public ICollection<LikeCommentaire> LikeCommentaire => Comments?
            .Where(c => c.LikeCommentaires != null)
            .SelectMany(c => c.LikeCommentaires)
            .ToList();
        /// <summary>
        /// Only the Theme, voting session and proposal relations are set here; the other collections
        /// are set up from the dependent entities' own OnModelCreating.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // ThemeId is nullable, so the relation is optional and an article can exist without a
            // theme.
            modelBuilder.Entity<Article>()
                .HasOne(p => p.Theme)
                .WithMany(b => b.Articles)
                .HasForeignKey(p => p.ThemeId);

            // IdSession is nullable: an article is in at most one voting session at a time.
            modelBuilder.Entity<Article>()
                .HasOne(p => p.VotingSession)
                .WithMany(b => b.Articles)
                .HasForeignKey(p => p.IdSession);

            modelBuilder.Entity<Article>()
                .HasOne(p => p.Proposal)
                .WithMany()
                .HasForeignKey(p => p.ProposalId);

        }

    }
}
