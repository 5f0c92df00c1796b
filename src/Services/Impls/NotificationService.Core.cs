/*
 * Stores notifications through the unit of work's NotificationRepository and saves them at once.
 * CreateUserNotification adds one notification for a given user id, or one per loaded user for the
 * "*" recipient, then saves the shared context.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls
{
    public partial class NotificationService
    {
        /// <summary>
        /// The recipient id that addresses a notification to every user.
        /// </summary>
        public const string AllUsers = "*";

        private readonly UnitOfWork _unitOfWork;

        public NotificationService(UnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        private NotificationRepository NotificationRepository => _unitOfWork.NotificationRepository;

        /// <summary>
        /// Stores a notification for the user; for "*" one notification per user.
        /// </summary>
        public async Task CreateUserNotification(NotificationType type, string message, string userId)
        {
            // The match is exact and case-sensitive; any other value, even empty or null, is
            // stored as a single recipient id.
            if (userId == AllUsers)
            {
                var users = await _unitOfWork.UserRepository.GetAll();
                // For example, with 3 users, 3 notifications with the same type, label and message
                // are added as one range.
                await NotificationRepository.AddRangeAsync(users.Select(u => NewNotification(type, message, u.Id)).ToList());
            }
            else
            {
                await NotificationRepository.AddAsync(NewNotification(type, message, userId));
            }

            // Saves everything staged in the unit's context, not only these notifications.
            await _unitOfWork.SaveChangesAsync();
        }

        private static Notification NewNotification(NotificationType type, string message, string userId) => new()
        {
            Type = type,
            Label = type.ToString(),
            Content = message,
            IsRead = false,
            UserId = userId
        };
    }
}
