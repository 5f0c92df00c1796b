using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Domains.Models.Result;
using Com.Brimedor.Domains.Objects.Enum;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Maps articles, comments, themes and contributors. Counts default to 0 when the related
    /// collection is null.
    /// </summary>
    public static class ArticleAssembler
    {
        /// <summary>
        /// Conversions des objets Article en ArticleDto
        /// </summary>
        public static ArticleDto ToArticleDto(this Article u, bool onlyActive = true)
            => u is null ? null : new()
            {
                Id = u.Id,
                Title = u.Title,
                CoverImage = u.CoverImage,
                Description = u.Description,
                FundingAmount = u.FundingAmount,
                FundingCollected = u.FundingCollected,
                Status = u.Status.ToString(),
                StatusLabel = u.Status.GetLabel(),
                Theme = u.Theme?.ToThemeDto(),
                Owner = u.Owner?.ToUserDto(),
                Contributors = u.Contributors?.Where(x => x.IsDeleted == false)?.ToList(),
                Formats = u.Formats,
                OtherFormat = u.OtherFormat,
                Resources = u.Resources,
                OtherResource = u.OtherResource,
                Regime = u.Regime.GetLabel(),
                Documents = u.Documents?.ToDocumentDto().OrderBy(o=>o.LastModificationDate).ToList(),
                Sources = u.Sources?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                VideoUrl = u.VideoUrl,
                AudioUrl = u.AudioUrl,
                IsFundingRequest = u.IsFundingRequest,
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate,
                CommentCount = u.Comments?.WhereIf(onlyActive, x => x.ParentId == 0).WhereIf(onlyActive, x => x.IsDeleted == false).Count() ?? 0,
                VoteApprovedCount = u.Votes?.Where(x => x.Status == true).Sum(x => x.NbApprovedVote) ?? 0,
                VoteCount = u.Votes?.Where(x => x.Status == true).Sum(x => x.NbVote) ?? 0
            };
        /// <summary>
        /// Light form for lists. StartDate is the proposal creation date only for the Actif,
        /// Financement and Retenu statuses, otherwise null. The user argument is passed along but
        /// not read here.
        /// </summary>
        public static ArticleLightDto ToArticleLightDto(this Article u, UserIdentity user = null)
            => u is null ? null : new()
            {
                Id = u.Id,
                Title = u.Title,
                BackgroundImageUrl = u.CoverImage,
                Description = u.Description,
                FundingAmount = u.FundingAmount,
                FundingCollected = u.FundingCollected,
                Status = u.Status.ToString(),
                StatusLabel = u.Status.GetLabel(),
                Theme = u.Theme?.ToThemeDto(),
                Owner = u.Owner?.ToUserLightDto(),
                StartDate = (u.Status == ArticleStatus.Actif || u.Status == ArticleStatus.Financement || u.Status == ArticleStatus.Retenu) ? u?.Proposal?.CreatedAt : null,
                Regime = u.Regime.GetLabel(),
                IsFundingRequest = u.IsFundingRequest,
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate,
                Formats = u.Formats,
                OtherFormat = u.OtherFormat,
                Resources = u.Resources,
                OtherResource = u.OtherResource,
                Documents = u.Documents?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                Sources = u.Sources?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                VideoUrl = u.VideoUrl,
                AudioUrl = u.AudioUrl
            };
        /// <summary>
        /// Deferred projection; null in, null out.
        /// </summary>
        public static IEnumerable<ArticleLightDto> ToArticleLightDto(this IEnumerable<Article> j, UserIdentity user = null)
            => j?.Select(u => u.ToArticleLightDto(user));
        /// <summary>
        /// Paging metadata copied as is; only the page items are converted.
        /// </summary>
        public static PaginationResult<ArticleLightDto> ToArticleLightDto(this PaginationResult<Article> j, UserIdentity user = null)
            => j is null ? null : new()
            {
                HasNext = j.HasNext,
                HasPrevious = j.HasPrevious,
                Items = j.Items.ToArticleLightDto(user),
                PageIndex = j.PageIndex,
                PageSize = j.PageSize,
                TotalCount = j.TotalCount
            };

        /// <summary>
        /// Conversions des objets Comment en CommentDto
        /// </summary>
        public static CommentDto ToCommentDto(this Comment u, string? userId = null)
            => u is null ? null : new()
            {
                ArticleId = u.ArticleId,
                Content = u.Content,
                Creator = u.Creator?.ToUserLightDto(),
                Id = u.Id,
                Status = u.Status,
                ParentId = u.ParentId,
                NbLike = u.NbLike,
                NbDislike = u.NbDislike,
                IsLikedOrDisliked = userId is not null ? (u.Likes?.Exists(f => f.User.Id == (new Guid(userId)) && f.IsDeleted == false) ?? false ? true : (u.Dislikes?.Exists(f => f.User.Id == (new Guid(userId)) && f.IsDeleted == false) ?? false ? false : null)) : null,
                Attachment = u.Attachment?.ToDocumentDto(),
                Signalements = u.Signalements?.ToSignalementDto()?.ToList(),
                Sources = u.Sources?.ToDocumentDto()?.OrderBy(o => o.LastModificationDate).ToList(),
                Replies = u.Replies?.WhereIf(true, x => x.IsDeleted == false).ToCommentDto(userId)?.ToList(),
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate
            };
        /// <summary>
        /// Deferred projection. ToCommentDto recurses through Replies, keeping only non-deleted
        /// replies, so the depth follows the loaded reply tree.
        /// </summary>
        public static IEnumerable<CommentDto> ToCommentDto(this IEnumerable<Comment> j, string? userId = null)
            => j?.Select(u => u.ToCommentDto(userId));

        /// <summary>
        /// Conversions des objets Theme en ThemeDto
        /// </summary>
        public static ThemeDto ToThemeDto(this Theme u)
            => u is null ? null : new()
            {
                Id = u.Id,
                Code = u.Code,
                Label = u.Label,
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate,
            };
        /// <summary>
        /// Deferred projection; null in, null out.
        /// </summary>
        public static IEnumerable<ThemeDto> ToThemeDto(this IEnumerable<Theme> j)
            => j?.Select(u => u.ToThemeDto());

        /// <summary>
        /// Conversions des objets Contributor en ContributorDto
        /// </summary>
        public static ContributorDto ToContributorDto(this Contributor u)
            => u is null ? null : new()
            {
                Id = u.Id,
                UserId = u.User?.Id,
                Serie = u.Serie,
                Surname = u.Surname,
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate,
                Picture = u.User?.ToUserLightDto().Picture
            };
        /// <summary>
        /// Picture comes from the linked user and is null when no user is loaded.
        /// </summary>
        public static ContributorLightDto ToContributorLightDto(this Contributor u)
            => u is null ? null : new()
            {
                Id = u.Id,
                Serie = u.Serie,
                Surname = u.Surname,
                Picture = u.User?.Picture,
                CreationDate = u.CreationDate,
                LastModificationDate = u.LastModificationDate,
            };
        /// <summary>
        /// Deferred projection; null in, null out.
        /// </summary>
        public static IEnumerable<ContributorLightDto> ToContributorLightDto(this IEnumerable<Contributor> j)
            => j?.Select(u => u.ToContributorLightDto());
        /// <summary>
        /// Paging metadata copied as is; only the page items are converted.
        /// </summary>
        public static PaginationResult<ContributorLightDto> ToContributorLightDto(this PaginationResult<Contributor> j)
            => j is null ? null : new()
            {
                HasNext = j.HasNext,
                HasPrevious = j.HasPrevious,
                Items = j.Items.ToContributorLightDto(),
                PageIndex = j.PageIndex,
                PageSize = j.PageSize,
                TotalCount = j.TotalCount
            };
        /// <summary>
        /// Copies the four upload fields one for one; a null request gives null.
        /// </summary>
        public static UploadFilesRequest? ToUploadFilesRequest(this UploadArticleFilesRequest u) => u is null ? null : new()
        {
              Description = u.Description,
              FilesToDelete = u.FilesToDelete,
              Files = u.Files,
              Title = u.Title
        };
    }
}
