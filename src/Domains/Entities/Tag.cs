using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A tag put on articles; NbrArticle counts the articles tagged with it.
    /// </summary>
    public class Tag : DateAction
    {
        [Key]
        public long Id { get; set; }

        public string Name { get; set; }

        public int? NbrArticle { get; set; }

        public string CreatedBy { get; set; }
    }
}
