using Com.Brimedor.Models.Constants;

namespace Com.Brimedor.Models.Exceptions
{
    /// <summary>
    /// An error raised inside the application (data missing or inconsistent), with its code.
    /// </summary>
    public class BrimedorInternalException : Exception
    {
        public ExceptionsEnum Code { get; }

        public BrimedorInternalException(ExceptionsEnum code, string message) : base(message)
        {
            Code = code;
        }
    }
}
