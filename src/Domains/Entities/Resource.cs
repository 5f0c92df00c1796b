using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A resource name offered to users and articles.
    /// </summary>
    public class Resource
    {
        [Key]
        public long Id { get; set; }

        public string Value { get; set; }
    }
}
