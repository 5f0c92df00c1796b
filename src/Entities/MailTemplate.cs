using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Entities
{
    /// <summary>
    /// HTML body of a mail, named; Content holds the placeholder ($content, or $otp for otp_email)
    /// the mail's own content replaces.
    /// </summary>
    public class MailTemplate
    {
        [Key]
        public string Name { get; set; }

        public string Content { get; set; }
    }
}
