/*
 * Sends due scheduled mails over SMTP and records the result on each mail. BulkSendMails loads the
 * mails from the repository and raises each one's attempt count. It builds and sends each message,
 * then marks the mail Sent, or Failed once its attempts reach the repository's MaxAttempts. One
 * SaveChangesAsync after the loop stores every counter and status together. The message-building
 * SendMail chooses the body and the recipients. The SMTP SendMail opens a fresh connection for
 * each message and turns any error into false, so one bad mail does not stop the batch.
 */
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
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Services.Impls
{
    public partial class MailFactoryService : IMailFactoryService
    {
        public async Task BulkSendMails()
        {
            var mails = await ScheduledMailRepository.GetScheduledMailsToSend();

            foreach (var mail in mails)
            {
                // The counter rises before sending, so a failed or throwing send still uses up an
                // attempt.
                mail.NumberOfAttempts++;
                bool sent;
                try { sent = await SendMail(mail); }
                catch (ParseException) { sent = false; } // a malformed receiver address fails this mail only
                // A mail that is not sent and is still below MaxAttempts keeps its status, so a
                // later run can try it again. With MaxAttempts 3, the third failed run marks it
                // Failed.
                if (sent)
                {
                    mail.Sent = true;
                    mail.Status = MailStatus.Sent;
                }
                else if (mail.NumberOfAttempts >= Repositories.ScheduledMailRepository.MaxAttempts)
                    mail.Status = MailStatus.Failed;
            }

            // Changes are saved once for the whole batch, not after each mail.
            await _unitOfWork.SaveChangesAsync();
        }

        private async Task<bool> SendMail(ScheduledMail mail)
        {
            string body;

            // The body comes from the raw content when there is no template. For the "otp_email"
            // template, $otp is replaced with the content, so "<p>$otp</p>" with content "123456"
            // gives "<p>123456</p>". Any other template has $content replaced instead.
            if (mail.Template is null) {
                body = mail.Content;
            }

            else if (mail.Template.Name == "otp_email") {
                body = mail.Template.Content.Replace("$otp", mail.Content);
            }

            else {
                body = mail.Template.Content.Replace("$content", mail.Content);
            };

            var message = new MimeMessage();
            // The display name is fixed, and the sender address comes from the Smtp:From setting.
            message.From.Add(new MailboxAddress("Course Portal", _configuration["Smtp:From"]));
            // Without a linked User, the comma-separated EmailReceivers list is trimmed and blank
            // entries are dropped, so three entries with one blank give two recipients. A
            // malformed entry makes MailboxAddress.Parse throw ParseException, which BulkSendMails
            // catches.
            if (mail.User is null)
                message.To.AddRange(mail.EmailReceivers.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(address => MailboxAddress.Parse(address)));
            else
                message.To.Add(new MailboxAddress(mail.User.FullName, mail.User.Mail));
            message.Subject = mail.Subject;
            var builder = new BodyBuilder
            {
                HtmlBody = body
            };
            // The message carries only an HTML body.
            message.Body = builder.ToMessageBody();
            return await SendMail(message);
        }

        private async Task<bool> SendMail(MimeMessage message)
        {
            try
            {
                // A new client is created for every message, and the using declaration disposes it
                // even when a step throws.
                using var smtpClient = new SmtpClient();
                {
                    // GetValue gives 0 or false when Smtp:Port or Smtp:UseTls is missing. The
                    // boolean is passed to MailKit's ConnectAsync as its SSL flag.
                    await smtpClient.ConnectAsync(_configuration["Smtp:Host"], _configuration.GetValue<int>("Smtp:Port"), _configuration.GetValue<bool>("Smtp:UseTls"));
                    // The client authenticates only when Smtp:User is set, so an SMTP server
                    // without login needs no credentials.
                    if (!string.IsNullOrEmpty(_configuration["Smtp:User"]))
                        await smtpClient.AuthenticateAsync(_configuration["Smtp:User"], _configuration["Smtp:Password"]);
                    await smtpClient.SendAsync(message);
                    await smtpClient.DisconnectAsync(true);
                }
                return true;
            } 
            catch (Exception e)
            {
                // Every SMTP error is logged with the subject and reported as false, so the
                // scheduled mail stays eligible for another attempt.
                _logger.LogError(e, "The mail '{Subject}' could not be sent", message.Subject);
                return false;
            }
        }

    }
}
