using Com.Brimedor.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// Theme an article is filed under (Article.ThemeId).
    /// </summary>
    public class Theme : DateAction
    {
        [Key]
        public long Id { get; set; }

        public string Code { get; set; }

        public string Label { get; set; }

        public ICollection<Article> Articles { get; set; }
    }
}
