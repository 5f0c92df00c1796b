namespace Com.Brimedor.Utilities.Constants
{
    /// <summary>
    /// Paths of the site's pages that the mails link to (made absolute by EmailHelper.BuildLinkCmp).
    /// </summary>
    public static class TemplateMail
    {
        /// <summary>
        /// Page of an article.
        /// </summary>
        public static string ArticleCreated(long articleId) => $"Articles/{articleId}";
    }
}
