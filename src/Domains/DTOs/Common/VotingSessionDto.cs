namespace Com.Brimedor.Domains.Dtos.Common
{
    /// <summary>
    /// A voting session, as the articles that join it refer to it.
    /// </summary>
    public class VotingSessionDto
    {
        public long Id { get; set; }
    }
}
