using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Mutable class holding a mail's subject and body text.
    /// </summary>
    public class MailContentDto
    {
        public string Subject { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Recipient and sender addresses.
        /// </summary>
        public string to { get; set; }
        public string expediteur { get; set; }
        /// <summary>
        /// Template fields: title, centred body, sending date, the user concerned and template name.
        /// </summary>
        public string Title { get; set; }
        public string BodyCentered { get; set; }
        public string SendDate { get; set; }
        public string User { get; set; }
        public string TemplateName { get; set; }
        public NotificationType NotificationType { get; set; }
    }
}
