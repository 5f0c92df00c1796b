namespace Com.Brimedor.Models.Constants
{
    /// <summary>
    /// Error codes carried by the Brimedor exceptions.
    /// </summary>
    public enum ExceptionsEnum
    {
        GENERIC_EXCEPTION,
        USER_NOT_FOUND,
        IMPOSSIBLE_MAIL,
        EXPIRED_RESET_TOKEN
    }
}
