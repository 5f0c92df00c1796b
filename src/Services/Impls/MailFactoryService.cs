#pragma warning disable

using Com.Brimedor.Shared;
using Com.Brimedor.Entities;
using Com.Brimedor.Services.Interfaces;
using MailKit.Net.Smtp;
using MimeKit;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailFactoryService : IMailFactoryService
    {
        public async Task BulkSendMails()
        {
            var mails = await ScheduledMailRepository.GetScheduledMailsToSend();

            foreach (var mail in mails)
                await SendMail(mail);
        }

        private async Task<bool> SendMail(ScheduledMail mail)
        {
            string body;

            if (mail.Template.Name == "otp_email") {
                body = mail.Template.Content.Replace("$otp", mail.Content);
            }

            else {
                body = mail.Template.Content.Replace("$content", mail.Content);
            };

            var message = new MimeMessage();
            message.From.Add(new MailboxAddress("Course Portal", "contact@portal.example"));
            message.To.Add(new MailboxAddress(mail.User.FullName, mail.User.Email));
            message.Subject = mail.Subject;
            var builder = new BodyBuilder
            {
                HtmlBody = body
            };
            message.Body = builder.ToMessageBody();
            return await SendMail(message);
        }

        private async Task<bool> SendMail(MimeMessage message)
        {
            try
            {
                using var smtpClient = new SmtpClient();
                {
                    await smtpClient.ConnectAsync("smtp.zoho.com", 465, true);
                    await smtpClient.AuthenticateAsync("contact@portal.example", "SMTP_PASSWORD_PLACEHOLDER");
                    await smtpClient.SendAsync(message);
                    await smtpClient.DisconnectAsync(true);
                }
                return true;
            } 
            catch (Exception e)
            {
                Debug.WriteLine(e);
                return false;
            }
        }

    }
}
