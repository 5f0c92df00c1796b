using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Contact identity of a user, one row per user at most, keyed by the user's id.
    /// </summary>
    public class UserInformations
    {
        [Key]
        public string UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
