/*
 * Shared user-facing status texts; the one here is a generic French error message.
 */
namespace Com.Brimedor.Shared
{
    public static class StatusMessage
    {
        public const string SOMETHING_WENT_WRONG = "Une erreur s'est produite.";
    }
}
