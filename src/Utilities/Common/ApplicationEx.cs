namespace Com.Brimedor.Utilities.Common
{
    /// <summary>
    /// A refusal of the article service, with the message shown to the caller.
    /// </summary>
    public class ApplicationEx : Exception
    {
        public ApplicationEx(string message) : base(message)
        {
        }
    }
}
