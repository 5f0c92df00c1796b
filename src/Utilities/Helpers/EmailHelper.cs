using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Utilities.Constants;

namespace Com.Brimedor.Utilities.Helpers
{
    public static class EmailHelper
    {
        /// <summary>
        /// The absolute address of a page of the site (a path such as TemplateMail gives).
        /// </summary>
        public static string BuildLinkCmp(string path)
            => new Uri(new Uri(CommonConstants.AppUrl), path ?? string.Empty).AbsoluteUri;

        /// <summary>
        /// The mail to queue for a mail content: sent to its recipients as soon as the mail
        /// sender runs. None (null) without a recipient: a user who has no mail gets no mail.
        /// </summary>
        public static Task<ScheduledMail> GetCmpAsync(MailContentDto mail)
        {
            if (string.IsNullOrEmpty(mail.to)) return Task.FromResult<ScheduledMail>(null);
            var now = DateTime.Now;
            return Task.FromResult(new ScheduledMail
            {
                EmailReceivers = mail.to,
                NameSender = mail.expediteur,
                EmailSender = mail.expediteur,
                Subject = mail.Subject,
                Content = mail.Content,
                ScheduledSendDate = now,
                SendingDate = now,
                Status = MailStatus.InProgress,
                Sent = false,
                NumberOfAttempts = 0,
                CreationDate = now
            });
        }
    }
}
