namespace Com.Brimedor.Shared
{
    /// <summary>
    /// An exception answered with its HTTP status code and message.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public int StatusCode { get; }

        public HttpResponseException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// 400 Bad Request.
        /// </summary>
        public class BadRequest : HttpResponseException
        {
            public BadRequest(string message) : base(StatusCodes.Status400BadRequest, message)
            {
            }
        }
    }
}
