namespace Com.Brimedor.Domains.Exceptions
{
    /// <summary>
    /// The request's fields do not allow the operation; the message says why.
    /// </summary>
    public class FieldsValidationException : Exception
    {
        public FieldsValidationException(string message) : base(message)
        {
        }
    }
}
