namespace Com.Brimedor.Constants
{
    /// <summary>
    /// Kinds of connected user answered by the account calls.
    /// </summary>
    public static class BrimedorString
    {
        public const string NEW_USER = "NEW_USER";
        public const string OLD_USER = "OLD_USER";
    }
}
