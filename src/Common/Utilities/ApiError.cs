namespace Com.Brimedor.Common.Utilities
{
    /// <summary>
    /// A refusal of a service, answered to the caller with its message.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(string message) : base(message)
        {
        }
    }
}
