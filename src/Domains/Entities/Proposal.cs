using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A proposal an article is submitted under (Article.ProposalId); its creation date is the
    /// article's start date once the article is active.
    /// </summary>
    public class Proposal : DateAction
    {
        [Key]
        public string Id { get; set; }
    }
}
