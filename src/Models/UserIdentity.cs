using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Models
{
    /// <summary>
    /// Role is nullable, so a user can be identified without an assigned role.
    /// </summary>
    public class UserIdentity
    {
        public string UserId { get; set; }
        public Role? Role { get; set; }
    }
}
