using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Domains.Objects.Enum;
using Com.Brimedor.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Maps annotations and their items; a null source maps to null at every level, never to an
    /// empty object.
    /// </summary>
    public static class AnnotationAssembler
    {
        /// <summary>
        /// Conversions des objets Annotation en AnnotationDto
        /// </summary>
        public static AnnotationDto ToAnnotationDto(this Annotation u, string? userId = null, IEnumerable<string>? ids = null)
            => u is null ? null : new()
            {
                Id = u.Id,
                AnnotationId = u.AnnotationId,
                Text = u.AnnotationText?.Replace(@"\",""),
                IsHighlighted = u.IsHighlighted,
                Creator = u.Creator?.ToUserLightDto(),
                CreatedAt = u.CreatedAt,
                UpdatedAt = u.UpdatedAt,
                AnnotationItems = u.AnnotationItems?.OrderBy(o=>o.Id).ToAnnotationItemDto(userId)?.ToList(),
            };

        /// <summary>
        /// Maps one annotation item. IsLikedOrDisliked is tri-state: true when the user has an
        /// active like, false when only an active dislike, null when neither or no userId. A like
        /// wins over a dislike.
        /// </summary>
        public static AnnotationItemDto ToAnnotationItemDto(this AnnotationItem u, string? userId = null) => u is null ? null : new()
        {
            Id = u.Id,
            Content = u.Content?.Replace(@"\", ""),
            Status = u.Status.ToString(),
            NbDislike = u.NbDislike,
            NbLike = u.NbLike,
            IsLikedOrDisliked = userId is not null ? (u.Likes?.Exists(f => f.User.Id == userId && f.IsDeleted == false) ?? false ? true : (u.Dislikes?.Exists(f => f.User.Id == userId && f.IsDeleted == false) ?? false ? false : null)) : null,
            User = u.User.ToUserLightDto(),
            CreatedAt = u.CreatedAt,
            UpdatedAt = u.UpdatedAt,
            Signalements = u.Signalements?.ToSignalementDto()?.ToList(),
            Sources = u.AnnotationItemDocuments?.ToDocumentDto()?.ToList()
        };

        /// <summary>
        /// Conversions des objets Annotation en AnnotationDto dans une collection
        /// </summary>
        public static IEnumerable<AnnotationDto> ToAnnotationDto(this IEnumerable<Annotation> j, string? userId = null, IEnumerable<string>? ids = null)
            => j?.Select(u => u.ToAnnotationDto(userId, ids));
        /// <summary>
        /// Copies paging metadata unchanged; only Rows is converted, lazily, so entity navigation
        /// is read when the result is enumerated.
        /// </summary>
        public static PaginationResult<AnnotationDto> ToAnnotationDto(this PaginationResult<Annotation> j, string? userId = null, IEnumerable<string>? ids = null)
           => j is null ? null : new()
           {
               PageCount = j.PageCount,
               RowCount = j.RowCount,
               Rows = j.Rows.ToAnnotationDto(userId, ids),
               CurrentPage = j.CurrentPage,
               PageSize = j.PageSize,
               TotalRowCount = j.TotalRowCount
           };

        /// <summary>
        /// Returns a deferred Select; a null source yields null, not an empty sequence.
        /// </summary>
        public static IEnumerable<AnnotationItemDto> ToAnnotationItemDto(this IEnumerable<AnnotationItem> j, string? userId = null) => j?.Select(u => u.ToAnnotationItemDto(userId));
        /// <summary>
        /// Passes no userId, so every item's IsLikedOrDisliked is null in this paged form.
        /// </summary>
        public static PaginationResult<AnnotationItemDto> ToAnnotationItemDto(this PaginationResult<AnnotationItem> j)
           => j is null ? null : new()
           {
               PageCount = j.PageCount,
               RowCount = j.RowCount,
               Rows = j.Rows.ToAnnotationItemDto(),
               CurrentPage = j.CurrentPage,
               PageSize = j.PageSize,
               TotalRowCount = j.TotalRowCount
           };
    }
}
