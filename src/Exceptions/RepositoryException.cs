namespace Brimedor.Exceptions
{
    /// <summary>
    /// A failure inside a repository method, naming the method where it happened.
    /// </summary>
    public class RepositoryException : Exception
    {
        public string Method { get; }

        public RepositoryException(string method, Exception innerException)
            : this(method, $"Error in the repository method {method}. Details: {innerException?.Message}", innerException)
        {
        }

        public RepositoryException(string method, string message, Exception innerException)
            : base(message, innerException)
        {
            Method = method;
        }
    }
}
