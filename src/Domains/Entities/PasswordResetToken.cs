using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A password reset token sent to a user; it is valid ExpiredTime minutes after CreatedTime.
    /// </summary>
    public class PasswordResetToken
    {
        [Key]
        public long Id { get; set; }

        public string Token { get; set; }

        public string UserId { get; set; }

        public virtual User User { get; set; }

        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// Validity in minutes.
        /// </summary>
        public double ExpiredTime { get; set; }
    }
}
