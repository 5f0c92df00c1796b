using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Type of a report (Signalement.TypeSignalement).
    /// </summary>
    public class TypeSignalement
    {
        [Key]
        public long Id { get; set; }
    }
}
