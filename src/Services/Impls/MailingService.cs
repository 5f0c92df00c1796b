/*
 * Queues scheduled mails and builds the content objects for mails and in-app notifications.
 * InsertNewMail stores a ScheduledMail built from the request and returns it read back by id.
 * CreateMailContent and CreateNotifContent first copy fields from any object onto a DTO with
 * NotificationMapper. They then render a Mustache template with that DTO as the model and write
 * the rendered text back into the same DTO's Content. CreateOtpContent and
 * CreateNewUserMailContent return fixed French texts tagged with a template name. "otp_email" is
 * the same name that MailFactoryService checks when it substitutes $otp.
 */
#pragma warning disable

using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Services.Impls;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Services.Utils;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Com.Brimedor.Shared;
using Com.Brimedor.Domains.Mapping;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailingService : IMailingService
    {
        public async Task<ScheduledMail> InsertNewMail(ScheduledMailCreateRequest request)
        {
            ScheduledMail mail;

            // Any error while adding the mail is replaced by a BadRequest with a generic message,
            // and the original exception is not passed on.
            try
            {
                mail = await ScheduledMailRepository.AddSync(new ScheduledMail
                {
                    UserId = request.UserId,
                    Content = request.Content,
                    Read = false,
                    Sent = false,
                    SubmitterId = request?.SubmitterId,
                    Subject = request.Subject,
                    EmailReceivers = request.EmailReceivers,
                    Templatename = request.Templatename,
                    SendingDate = request.SendingDate,
                    ReprogrammingCronp = request.ReprogrammingCronp                    
                });

            }
            catch (Exception)
            {
                throw new HttpResponseException.BadRequest(StatusMessage.SOMETHING_WENT_WRONG);
            }

            // The method returns the row as GetById loads it, not the object passed to AddSync.
            return await ScheduledMailRepository.GetById(mail.Id);
        }

        public MailContentDto CreateMailContent<T>(T obj, NotificationType notificationType, bool withCta = false)
        {
            var mailContent = new MailContentDto();
            // The type is set before mapping and rendering, so the template can read it.
            mailContent.NotificationType = notificationType;
            NotificationMapper.Map(obj, mailContent);

            // The template is rendered while Content still holds whatever the mapper set. Only
            // afterwards is Content overwritten with the rendered HTML.
            var mustachTemplate = new MustachTemplate<MailContentDto>("Templates/Mails", "MailNotification.html", mailContent);
            mailContent.Content = mustachTemplate.Result;

            return mailContent;
        }

        public NotifContentDto CreateNotifContent<T>(T obj, NotificationType notificationType)
        {
            var notifContent = new NotifContentDto();
            NotificationMapper.Map(obj, notifContent);

            // The same map-then-render flow is used with a plain-text template from
            // Templates/Notif.
            var mustachTemplate = new MustachTemplate<NotifContentDto>("Templates/Notif", "Notification.txt", notifContent);
            notifContent.Content = mustachTemplate.Result;

            return notifContent;
        }

        public MailContentDto CreateOtpContent(string otp)
        {
            return new MailContentDto
            {
                BodyCentered = $"{otp}",
                SendDate = $@"{DateTime.Now:dd-MM-yyyy HH:mm}",
                Subject = "Connexion",
                Title = $"Votre Code OPT de Connexion",
                TemplateName = "otp_email"
            };
        }

        public MailContentDto CreateNewUserMailContent(User user)
        {
            return new MailContentDto
            {
                Subject = "Nouvel Utilisateur",
                Title = $"Ajout d'un nouvel utilisateur",
                NotificationType = NotificationType.NewUser,
                Content = $"Un nouvel utilisateur vient d'etre ajoute.",
                User = $"{user.LastName} - {user.FirstName} - {user.Mail} - {user.Phone}",
                BodyCentered = $"Un nouvel utilisateur vient d'etre ajoute.",
                SendDate = $@"{DateTime.Now:dd-MM-yyyy HH:mm}",
                TemplateName = "newuser"
            };
        }
    }

}
