using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains.Entities;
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

        /// <summary>
        /// The recipient user, when the mail is for a user of the platform.
        /// </summary>
        public string UserId { get; set; }
        public User User { get; set; }
        /// <summary>
        /// Id of the user who queued the mail.
        /// </summary>
        public string SubmitterId { get; set; }
        /// <summary>
        /// Name of the MailTemplate the content is put into; none sends Content as it is.
        /// </summary>
        public string Templatename { get; set; }
        public MailTemplate Template { get; set; }
        public DateTime SendingDate { get; set; }
        /// <summary>
        /// Cron expression for sending the mail again.
        /// </summary>
        public string ReprogrammingCronp { get; set; }
        public bool Read { get; set; }
        public bool Sent { get; set; }

        /// <summary>
        /// Recipient and template are optional; deleting a user deletes the mails queued for them.
        /// </summary>
        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ScheduledMail>()
                .HasOne(m => m.User)
                .WithMany()
                .HasForeignKey(m => m.UserId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ScheduledMail>()
                .HasOne(m => m.Template)
                .WithMany()
                .HasForeignKey(m => m.Templatename);
        }
    }
}
