namespace Com.Brimedor.Utilities.Constants
{
    /// <summary>
    /// Values shared by the article mails and notifications.
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// Name the platform signs its mails and notifications with.
        /// </summary>
        public const string EmailExpediteur = "Brimedor";

        /// <summary>
        /// Address of the site that the links in the mails point to.
        /// </summary>
        public const string AppUrl = "https://www.brimedor.com/";
    }
}
