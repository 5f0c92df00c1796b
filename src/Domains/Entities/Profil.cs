using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Profile of a user; TerminologyPremium is the word used for the user's publications in mails and
    /// notifications.
    /// </summary>
    public class Profil
    {
        [Key]
        public long Id { get; set; }

        public string TerminologyPremium { get; set; }
    }
}
