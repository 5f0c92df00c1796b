using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Models.Request
{
    public class ScheduledMailCreateRequest
    {
        public string Subject { get; set; }
        public string Content { get; set; }
        public string NameSender { get; set; }
        public string EmailSender { get; set; }
        public string Attachment { get; set; }
        public string Language { get; set; }
        [Required]
        public string EmailReceivers { get; set; }
        /// <summary>
        /// Required has no effect on a non-nullable int, since a missing value binds as 0.
        /// </summary>
        [Required]
        public int Delay { get; set; }

        /// <summary>
        /// Recipient user, submitter, mustache template name, sending date and the cron expression
        /// of a repeated mail.
        /// </summary>
        public string UserId { get; set; }
        public string SubmitterId { get; set; }
        public string Templatename { get; set; }
        public DateTime SendingDate { get; set; }
        public string ReprogrammingCronp { get; set; }
    }
}
