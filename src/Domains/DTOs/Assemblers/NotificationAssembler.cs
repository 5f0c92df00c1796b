/*
 * Converts notifications into DTOs that carry the related ids and, when the navigation is loaded,
 * the converted document, transaction, comment, article and subscribed user. Collection and paging
 * overloads convert lazily.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models.Response;
using System.Collections.Generic;
using System.Linq;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Nested conversions get no user context: the comment's IsLikedOrDisliked is null, and the
    /// article uses the light form, where IsFollowed stays false. UpdatedAt maps to
    /// LastModificationDate, while CreatedAt keeps its name.
    /// </summary>
    public static class NotificationAssembler
    {
        /// <summary>
        /// Conversions des objets Notification en NotificationDto
        /// </summary>
        public static NotificationDto ToNotificationDto(this Notification u)
            => u is null ? null : new()
            {
                Id = u.Id,
                Code = u.Code,
                Label = u.Label,
                Description = u.Description,
                IsRead = u.IsRead,
                DocumentId = u.DocumentId,
                Document = u.Document?.ToDocumentDto(),
                TransactionId = u.TransactionId,
                Transaction = u.Transaction?.ToTransactionDto(),
                CommentId = u.CommentId,
                Comment = u.Comment?.ToCommentDto(),
                ArticleId = u.ArticleId,
                Article = u.Article?.ToArticleLightDto(),
                SubscribedUserId = u.SubscribedUserId,
                SubscribedUser = u.SubscribedUser?.ToUserLightDto(),
                CreatedAt = u.CreatedAt,
                LastModificationDate = u.UpdatedAt,
            };
        /// <summary>
        /// Lazy per-item conversion; a null sequence returns null.
        /// </summary>
        public static IEnumerable<NotificationDto> ToNotificationDto(this IEnumerable<Notification> j)
            => j?.Select(u => u.ToNotificationDto());
        /// <summary>
        /// Paging counters are copied unchanged, and Rows is converted lazily on enumeration.
        /// </summary>
        public static PaginationResult<NotificationDto> ToNotificationDto(this PaginationResult<Notification> j)
            => j is null ? null : new()
            {
                PageCount = j.PageCount,
                RowCount = j.RowCount,
                Rows = j.Rows.ToNotificationDto(),
                CurrentPage = j.CurrentPage,
                PageSize = j.PageSize,
                TotalRowCount = j.TotalRowCount
            };
    }
}
