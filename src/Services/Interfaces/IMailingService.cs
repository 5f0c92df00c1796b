/*
 * Contract for queueing a mail built from a creation request, and for building mail or
 * notification contents from an object and a notification type, from a one-time code or for a new
 * user.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Request;

namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Queues mails and builds mail and notification contents from the templates.
    /// </summary>
    public interface IMailingService
    {
        Task<ScheduledMail> InsertNewMail(ScheduledMailCreateRequest request);
        MailContentDto CreateMailContent<T>(T obj, NotificationType notificationType, bool withCta = false);
        NotifContentDto CreateNotifContent<T>(T obj, NotificationType notificationType);
        MailContentDto CreateOtpContent(string otp);
        MailContentDto CreateNewUserMailContent(User user);
    }
}
