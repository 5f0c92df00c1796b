namespace Brimedor.Exceptions
{
    /// <summary>
    /// No entity was found for the given key or condition.
    /// </summary>
    public class NoResultException : Exception
    {
        public NoResultException(string message) : base(message)
        {
        }
    }
}
