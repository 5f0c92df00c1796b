namespace Com.Brimedor.Domains.Exceptions
{
    /// <summary>
    /// The requested object does not exist; the message names it.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
