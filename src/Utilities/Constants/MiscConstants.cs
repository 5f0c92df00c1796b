namespace Com.Brimedor.Utilities.Constants
{
    /// <summary>
    /// Wording shared by the article messages.
    /// </summary>
    public static class MiscConstants
    {
        /// <summary>
        /// What a period of public voting on articles is called in the messages.
        /// </summary>
        public const string VotingSession = "session de vote";
    }
}
