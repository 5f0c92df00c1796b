using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Same two fields as MailContentDto, kept as a separate type for in-app notifications.
    /// </summary>
    public class NotifContentDto
    {
        public string Subject { get; set; }
        public string Content { get; set; }
        public NotificationType type { get; set; }
        /// <summary>
        /// Recipient user id and sender address.
        /// </summary>
        public string to { get; set; }
        public string emailFrom { get; set; }
        /// <summary>
        /// Payload pushed with the notification.
        /// </summary>
        public string data { get; set; }
    }
}
