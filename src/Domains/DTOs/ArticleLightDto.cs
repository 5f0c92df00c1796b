/*
 * Reduced article view for lists and notifications, filled by ToArticleLightDto. The owner is a
 * user summary, the cover image is exposed as BackgroundImageUrl, and there are no comment or
 * contributor lists.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Objects.Enum;
using Com.Brimedor.Domains.Entities;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Dtos
{
    public record ArticleLightDto : DateActionDto
    {
        public long Id { get; init; }
        public string BackgroundImageUrl { get; init; }
        public string Description { get; init; }
        public float FundingAmount { get; init; }
        public float FundingCollected { get; init; }
        /// <summary>
        /// Status holds the enum name and StatusLabel its display label.
        /// </summary>
        public string Status { get; init; }
        public string StatusLabel { get; init; }
        public string Title { get; init; }
        public ThemeDto Theme { get; init; }
        public UserLightDto Owner { get; init; }
        public string Regime { get; init; }
        public bool IsFundingRequest { get; init; }
        /// <summary>
        /// Format enum values become their names; Resources is the entity's list, assigned
        /// directly.
        /// </summary>
        public List<string> Formats { get; init; }
        public string OtherFormat { get; init; }
        public List<string> Resources { get; init; }
        public string OtherResource { get; init; }
        /// <summary>
        /// Same document set as Sources, converted separately and ordered by LastModificationDate.
        /// </summary>
        public List<DocumentDto> Documents { get; set; }
        public List<DocumentDto> Sources { get; set; }
        public string TitleDraft { get; set; }
        public string CoverImageDraft { get; set; }
        public string DescriptionDraft { get; set; }
        public string ProposalId { get; set; }
        public string DescriptionProposition { get; set; }
        public string TokenUri { get; set; }
        public long? TokenId { get; set; }
        public bool HasVoted { get; set; }
        public int VoteCount { get; set; }
        public int VoteApprovedCount { get; set; }
        /// <summary>
        /// Set only for the Activer, Realiser and Terminer statuses, from the proposal creation
        /// date.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public string VideoUrl { get; set; }
        public string AudioUrl { get; set; }
        /// <summary>
        /// The article's follower entries, read to set IsFollowed; not sent to clients.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public List<Follower> Followers { get; set; }
        public List<string> Tags { get; init; }
        /// <summary>
        /// ToArticleLightDto does not set this, so it stays false until assigned.
        /// </summary>
        public bool IsFollowed { get; set; }
        /// <summary>
        /// Source of the document referenced "emailHeader".
        /// </summary>
        public string ImageHeader { get; set; }
        /// <summary>
        /// Sum of the supporters' amounts.
        /// </summary>
        public double AmountSupported { get; set; }

    }
}
