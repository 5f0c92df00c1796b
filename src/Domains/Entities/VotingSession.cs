using Com.Brimedor.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A voting session: the articles put to the public vote together (Article.IdSession), from
    /// StartDate to EndDate (Duration days). VotingResult stays null until the votes are counted.
    /// </summary>
    public class VotingSession : DateAction
    {
        [Key]
        public long Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Duration { get; set; }

        public bool IsValid { get; set; }

        public bool? VotingResult { get; set; }

        public ICollection<Article> Articles { get; set; }
    }
}
