using Com.Brimedor.Models.Constants;

namespace Com.Brimedor.Models.CustomExceptions
{
    /// <summary>
    /// An error caused by the client's request, with its code; Detail tells the client what went
    /// wrong and is the exception's message when no message is given.
    /// </summary>
    public class BrimedorClientException : Exception
    {
        public ExceptionsEnum Code { get; }
        public string Detail { get; }

        public BrimedorClientException(ExceptionsEnum code, string message = null, string detail = null)
            : base(message ?? detail ?? code.ToString())
        {
            Code = code;
            Detail = detail;
        }
    }
}
