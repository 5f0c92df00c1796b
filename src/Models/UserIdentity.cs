/*
 * Carries a user's id, mail address and Profil, with a role that may be null.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Models
{
    public class UserIdentity
    {
        public string Id { get; set; }
        public Role? Role { get; set; }
        public string Mail { get; set; }
        public Profil Profil { get; set; }
    }
}
