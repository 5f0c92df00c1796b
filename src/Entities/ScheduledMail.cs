using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains.Enums;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Entities
{
    /// <summary>
    /// Mail queued for later sending. Receivers are a comma-separated list, Status is stored as the
    /// MailStatus enum, and the sending attempt counter starts at 0.
    /// </summary>
    public class ScheduledMail
    {
        [Key]
        public long Id { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string Attachment { get; set; }
        public string NameSender { get; set; }
        public string EmailSender { get; set; }
        [Required]
        [Description("email address separated with comma")]
        public string EmailReceivers { get; set; }
        [Required]
        public DateTime ScheduledSendDate { get; set; }
        [Description("1: in progress, 2: sent, 3: failed")]
        public MailStatus Status { get; set; }
        public string Log { get; set; }
        [Description("max attemps of sending: 3")]
        public int NumberOfAttempts { get; set; } = 0;
        /// <summary>
        /// Uses local server time, not UTC.
        /// </summary>
        public DateTime CreationDate { get; set; } = DateTime.Now;

        public static void OnModelCreating(ModelBuilder modelBuilder) { }
    }
}
