/*
 * Contract for listing one user's notifications a page at a time, switching the read state of one
 * notification by its id, and creating a notification of a type, with a message, for a user id.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Notifications of a user, used by NotificationsController and ArticleService.
    /// </summary>
    public interface INotificationService
    {
        Task<PaginationResult<NotificationDto>> GetAllAsync(UserIdentity user, ListNotificationRequest request);
        Task<NotificationDto> ToggleRead(UserIdentity user, long id);
        Task CreateUserNotification(NotificationType type, string message, string userId);
    }
}
