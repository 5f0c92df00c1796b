/*
 * Extension methods that turn article-side entities (articles, comments, themes, contributors)
 * into DTOs and turn an article upload request into a generic one. Each single-item method returns
 * null for a null input, and each collection overload wraps it in a lazy Select, so nested
 * navigation is read only when the result is enumerated. The paging overloads copy the counters
 * and convert only Rows. Comments recurse through their non-deleted replies, passing the same
 * userId down so that each level can compute IsLikedOrDisliked, where a like wins over a dislike.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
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
    /// In ToArticleDto, CommentCount with onlyActive keeps comments that have no ParentId and are
    /// not deleted; with onlyActive false, WhereIf adds no filter and every comment counts. Votes
    /// count only when Status is true: votes (true, NbVote 3, NbApprovedVote 2), (false, 5, 5) and
    /// (true, 1, 1) give VoteCount 4 and VoteApprovedCount 3. Comments are converted without a
    /// userId, so their IsLikedOrDisliked is null, and the whole Comments list is included whatever
    /// its ParentId.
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
                Contributors = u.Contributors?.Where(x => x.IsDeleted == false)?.Select(c => c.User.ToUserLightDto()).ToList(),
                Formats = u.Formats?.Select(f => f.ToString()).ToList(),
                OtherFormat = u.OtherFormat,
                Resources = u.Resources,
                OtherResource = u.OtherResource,
                Regime = u.Regime.GetLabel(),
                Documents = u.ArticleDocuments?.ToDocumentDto().OrderBy(o=>o.LastModificationDate).ToList(),
                Sources = u.ArticleDocuments?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                VideoUrl = u.VideoUrl,
                AudioUrl = u.AudioUrl,
                IsFundingRequest = u.IsFundingRequest,
                CreatedAt = u.CreatedAt,
                UpdatedAt = u.UpdatedAt,
                Comments = u.Comments?.ToCommentDto().ToList(),
                Tags = u.Tags?.Select(t => t.Tag?.Name).ToList(),
                CommentCount = u.Comments?.WhereIf(onlyActive, x => x.ParentId == null).WhereIf(onlyActive, x => x.IsDeleted == false).Count() ?? 0,
                VoteApprovedCount = u.Votes?.Where(x => x.Status == true).Sum(x => x.NbApprovedVote) ?? 0,
                VoteCount = u.Votes?.Where(x => x.Status == true).Sum(x => x.NbVote) ?? 0
            };
        /// <summary>
        /// Light form for lists. StartDate is the proposal creation date only for the Activer,
        /// Realiser and Terminer statuses, otherwise null. The user argument is passed along but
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
                StartDate = (u.Status == Status.Activer || u.Status == Status.Realiser || u.Status == Status.Terminer) ? u?.Proposal?.CreatedAt : null,
                Regime = u.Regime.GetLabel(),
                IsFundingRequest = u.IsFundingRequest,
                CreatedAt = u.CreatedAt,
                UpdatedAt = u.UpdatedAt,
                Followers = u.Followers?.ToList(),
                Tags = u.Tags?.Select(t => t.Tag?.Name).ToList(),
                Formats = u.Formats?.Select(f => f.ToString()).ToList(),
                OtherFormat = u.OtherFormat,
                Resources = u.Resources,
                OtherResource = u.OtherResource,
                Documents = u.ArticleDocuments?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                Sources = u.ArticleDocuments?.ToDocumentDto().OrderBy(o => o.LastModificationDate).ToList(),
                VideoUrl = u.VideoUrl,
                AudioUrl = u.AudioUrl
            };
        /// <summary>
        /// Lazy: each article is converted when the sequence is enumerated, and a null sequence
        /// returns null rather than an empty one.
        /// </summary>
        public static IEnumerable<ArticleLightDto> ToArticleLightDto(this IEnumerable<Article> j, UserIdentity user = null)
            => j?.Select(u => u.ToArticleLightDto(user));
        /// <summary>
        /// Paging counters are copied unchanged; Rows stays a lazy sequence, so the entities must
        /// still be readable when it is enumerated.
        /// </summary>
        public static PaginationResult<ArticleLightDto> ToArticleLightDto(this PaginationResult<Article> j, UserIdentity user = null)
            => j is null ? null : new()
            {
                PageCount = j.PageCount,
                RowCount = j.RowCount,
                Rows = j.Rows.ToArticleLightDto(user),
                CurrentPage = j.CurrentPage,
                PageSize = j.PageSize,
                TotalRowCount = j.TotalRowCount
            };

        /// <summary>
        /// Conversions des objets Comment en CommentDto
        /// </summary>
        public static CommentDto ToCommentDto(this Comment u, string? userId = null)
            => u is null ? null : new()
            {
                ArticleId = u.ArticleId,
                Content = u.Content,
                User = u.User?.ToUserLightDto(),
                Id = u.Id,
                Status = u.Status,
                ParentId = u.ParentId,
                NbLike = u.NbLike,
                NbDislike = u.NbDislike,
                IsLikedOrDisliked = userId is not null ? (u.Likes?.Exists(f => f.User.Id == userId && f.IsDeleted == false) ?? false ? true : (u.Dislikes?.Exists(f => f.User.Id == userId && f.IsDeleted == false) ?? false ? false : null)) : null,
                Attachment = u.Attachment?.ToDocumentDto(),
                Signalements = u.Signalements?.ToSignalementDto()?.ToList(),
                Sources = u.CommentDocuments?.ToDocumentDto()?.OrderBy(o => o.LastModificationDate).ToList(),
                Replies = u.Replies?.WhereIf(true, x => x.IsDeleted == false).ToCommentDto(userId)?.ToList(),
                CreationDate = u.CreatedAt,
                LastModificationDate = u.UpdatedAt
            };
        /// <summary>
        /// Used for the article's comments and, from ToCommentDto, for replies; the userId given
        /// here reaches every nesting level.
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
                Name = u.Label,
                CreationDate = u.CreatedAt,
                LastModificationDate = u.UpdatedAt,
            };
        /// <summary>
        /// Theme Label becomes ThemeDto.Name; a null sequence returns null.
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
                Fullname = u.Fullname,
                Email = u.Email,
                Resource = u.Resource,
                Links = u.Links?.ToList(),
                User = u.User?.ToUserLightDto(),
                Status = u.Status.ToString(),
                ContributorDocuments = u.ContributorDocuments?.ToDocumentDto().ToList(),
                UserId = u.User?.Id,
                Serie = u.Serie,
                Surname = u.Surname,
                CreationDate = u.CreatedAt,
                LastModificationDate = u.UpdatedAt,
                Picture = u.User?.ToUserLightDto().Avatar
            };
        /// <summary>
        /// Light contributor form without links, user summary or UserId. Picture comes straight
        /// from the linked user and is null when no user is attached; the full ToContributorDto
        /// reads the same value through ToUserLightDto().Avatar.
        /// </summary>
        public static ContributorLightDto ToContributorLightDto(this Contributor u)
            => u is null ? null : new()
            {
                Id = u.Id,
                Fullname = u.Fullname,
                Email = u.Email,
                Status = u.Status.ToString(),
                Resource = u.Resource,
                ContributorDocuments = u.ContributorDocuments?.ToDocumentDto().ToList(),
                Serie = u.Serie,
                Surname = u.Surname,
                Picture = u.User?.Picture,
                CreationDate = u.CreatedAt,
                LastModificationDate = u.UpdatedAt,
            };
        /// <summary>
        /// Lazy per-item conversion; a null sequence returns null.
        /// </summary>
        public static IEnumerable<ContributorLightDto> ToContributorLightDto(this IEnumerable<Contributor> j)
            => j?.Select(u => u.ToContributorLightDto());
        /// <summary>
        /// Copies the paging counters and converts Rows lazily.
        /// </summary>
        public static PaginationResult<ContributorLightDto> ToContributorLightDto(this PaginationResult<Contributor> j)
            => j is null ? null : new()
            {
                PageCount = j.PageCount,
                RowCount = j.RowCount,
                Rows = j.Rows.ToContributorLightDto(),
                CurrentPage = j.CurrentPage,
                PageSize = j.PageSize,
                TotalRowCount = j.TotalRowCount
            };
        /// <summary>
        /// Copies the upload fields; each form file becomes its base64 content with its name as reference
        /// and its extension. A null request gives null.
        /// </summary>
        public static UploadFilesRequest? ToUploadFilesRequest(this UploadArticleFilesRequest u) => u is null ? null : new()
        {
              Description = u.Description,
              FilesToDelete = u.FilesToDelete,
              Files = u.Files?.Select(f =>
              {
                  // Each file is buffered whole in memory to produce its base64 Source, and the
                  // stream is disposed after each file. Because of ToList, this copying happens
                  // when ToUploadFilesRequest runs, not later.
                  using var content = new System.IO.MemoryStream();
                  f.CopyTo(content);
                  // Reference keeps the file name and Extension drops the leading dot: report.pdf
                  // gives Reference report.pdf and Extension pdf.
                  return new FormFileRequest { File = f, Source = System.Convert.ToBase64String(content.ToArray()), Reference = f.FileName, Extension = System.IO.Path.GetExtension(f.FileName).TrimStart('.') };
              }).ToList(),
              Title = u.Title,
              UploadType = u.UploadType
        };
    }
}
