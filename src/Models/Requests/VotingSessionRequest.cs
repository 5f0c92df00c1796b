namespace Com.Brimedor.Models.Requests
{
    /// <summary>
    /// A voting session to open: its length in days and its dates.
    /// </summary>
    public class VotingSessionRequest
    {
        public int Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
