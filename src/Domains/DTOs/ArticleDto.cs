/*
 * Full view of an article, filled by ArticleAssembler.ToArticleDto from the Article entity with
 * its content, funding, owner, contributors, documents, comments and vote sums. Fields that
 * ToArticleDto does not set, such as the drafts and the per-user flags, keep their defaults until
 * something assigns them.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Objects.Enum;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Dtos
{
    public record ArticleDto : DateActionDto
    {
        public long Id { get; init; }
        public string CoverImage { get; init; }
        public string Description { get; init; }
        public float FundingAmount { get; init; }
        public float FundingCollected { get; init; }
        /// <summary>
        /// Holds the enum name of the article status; StatusLabel carries its display label from
        /// GetLabel.
        /// </summary>
        public string Status { get; init; }
        public string StatusLabel { get; init; }
        public UserDto Owner { get; init; }
        /// <summary>
        /// Lists only contributor entries that are not marked deleted, each reduced to its user
        /// summary.
        /// </summary>
        public List<UserLightDto> Contributors { get; init; }
        public List<UserLightDto> Supporters { get; init; }
        public List<UserLightDto> Followers { get; init; }
        /// <summary>
        /// With onlyActive, counts only top-level comments (no ParentId) that are not deleted;
        /// otherwise counts all comments.
        /// </summary>
        public int CommentCount { get; init; }
        public string Title { get; init; }
        public ThemeDto Theme { get; init; }
        public string Regime { get; init; }
        public bool IsFundingRequest { get; init; }
        public List<string> Formats { get; init; }
        public string OtherFormat { get; init; }
        public List<string> Resources { get; init; }
        public string OtherResource { get; init; }
        /// <summary>
        /// Documents and Sources come from the same ArticleDocuments through separate conversions,
        /// so they hold equal but distinct DTOs ordered by LastModificationDate.
        /// </summary>
        public List<DocumentDto> Documents { get; init; }
        public List<DocumentDto> Sources { get; set; }
        public string TitleDraft { get; set; }
        public string CoverImageDraft { get; set; }
        public string DescriptionDraft { get; set; }
        public List<DocumentDto> SourcesDraft { get; set; }
        public string ProposalId { get; set; }
        public string DescriptionProposition { get; set; }
        public string TokenUri { get; set; }
        public long? TokenId { get; set; }
        public DateTime? StartDate { get; set; }
        public bool HasVoted { get; set; }
        /// <summary>
        /// VoteCount and VoteApprovedCount sum NbVote and NbApprovedVote over votes whose Status is
        /// true; with no votes loaded, both are 0.
        /// </summary>
        public int VoteCount { get; set; }
        public int VoteApprovedCount { get; set; }
        public string VideoUrl { get; set; }
        public string AudioUrl { get; set; }
        public List<CommentDto> Comments { get; set; }
        public List<string> Tags { get; init; }
        /// <summary>
        /// Sum of the supporters' amounts.
        /// </summary>
        public double AmountSupported { get; set; }
        /// <summary>
        /// Set for the requesting user only.
        /// </summary>
        public bool IsFollowed { get; set; }
        public bool IsContributed { get; set; }
        public bool HasLikedTheProject { get; set; }

    }
}
