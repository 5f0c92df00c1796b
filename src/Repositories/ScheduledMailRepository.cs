using System.Net;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Services.Impls;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// The mail queue (also reached as UnitOfWork.EmailRepository). Each Create* method queues and
    /// saves one mail, due at once; MailFactoryService sends it.
    /// </summary>
    public class ScheduledMailRepository : RepositoryBase<ScheduledMail>
    {
        /// <summary>
        /// Sending attempts after which a mail is no longer sent ("max attemps of sending: 3").
        /// </summary>
        public const int MaxAttempts = 3;

        private const string SenderName = "Brimedor";

        public ScheduledMailRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// The mail with its template and recipient; null when there is none.
        /// </summary>
        public async Task<ScheduledMail> GetById(long id)
        {
            return await _entities.Include(m => m.Template).Include(m => m.User)
                .FirstOrDefaultAsync(m => m.Id == id);
        }

        /// <summary>
        /// The mails not sent yet whose sending date has come and that have attempts left, oldest
        /// first, tracked and with their template and recipient.
        /// </summary>
        public async Task<IEnumerable<ScheduledMail>> GetScheduledMailsToSend()
        {
            var now = DateTime.Now;
            return await _entities.Include(m => m.Template).Include(m => m.User)
                .Where(m => !m.Sent && m.NumberOfAttempts < MaxAttempts
                    && m.ScheduledSendDate <= now && m.SendingDate <= now)
                .OrderBy(m => m.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Welcome mail to a new user (none for a user without mail).
        /// </summary>
        public Task<ScheduledMail> CreateCongratMail(User user)
        {
            if (string.IsNullOrEmpty(user.Mail)) return Task.FromResult<ScheduledMail>(null);
            return AddSync(NewMail(user.Mail, user.Id, "Bienvenue sur Brimedor",
                $"<p>Bonjour {Html(user.UserName ?? user.Mail)},</p>" +
                $"<p>Votre compte Brimedor a été créé avec l'adresse {Html(user.Mail)}.</p>" +
                "<p>Bienvenue parmi nous !</p>"));
        }

        /// <summary>
        /// Mail to an address put on the whitelist (it has no account yet).
        /// </summary>
        public Task<ScheduledMail> CreateWhitelistMail(string email)
        {
            return AddSync(NewMail(email, null, "Brimedor : inscription sur la liste blanche",
                $"<p>Bonjour,</p><p>L'adresse {Html(email)} a été ajoutée à la liste blanche de Brimedor.</p>" +
                "<p>Vous pouvez désormais créer votre compte avec cette adresse.</p>"));
        }

        /// <summary>
        /// Mail holding a one-time connexion code.
        /// </summary>
        public Task<ScheduledMail> CreateMailOtp(MailOtpMetaData metaData)
        {
            var content = $"<p>Bonjour {Html(metaData.Username ?? metaData.Email)},</p>" +
                $"<p>Votre code de connexion : <strong>{Html(metaData.Otp)}</strong></p>" +
                $"<p>Il est valable jusqu'au {metaData.ExpiredTime:dd/MM/yyyy HH:mm}.</p>";
            return AddSync(NewMail(metaData.Email, null, "Votre code de connexion Brimedor", content));
        }

        /// <summary>
        /// Mail holding a password reset token.
        /// </summary>
        public Task<ScheduledMail> CreateMailResetPassword(PasswordResetToken token, string link, User user)
        {
            var content = $"<p>Bonjour {Html(user.UserName ?? user.Mail)},</p>" +
                "<p>Pour réinitialiser votre mot de passe, utilisez ce code : " +
                $"<strong>{Html(token.Token)}</strong></p>" +
                $"<p>Il est valable {token.ExpiredTime} minutes.</p>";
            return AddSync(NewMail(user.Mail, user.Id, "Réinitialisation de votre mot de passe Brimedor", content));
        }

        private static ScheduledMail NewMail(string to, string userId, string subject, string content)
        {
            var now = DateTime.Now;
            return new ScheduledMail
            {
                UserId = userId,
                EmailReceivers = to,
                Subject = subject,
                Content = content,
                NameSender = SenderName,
                Status = MailStatus.InProgress,
                ScheduledSendDate = now,
                SendingDate = now,
                CreationDate = now,
                Sent = false,
                Read = false
            };
        }

        private static string Html(string text) => WebUtility.HtmlEncode(text ?? string.Empty);
    }
}
