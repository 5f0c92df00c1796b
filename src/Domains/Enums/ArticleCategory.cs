using System.ComponentModel;

namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Kind of an article; the description is the wording used in mails.
    /// </summary>
    public enum ArticleCategory
    {
        [Description("projet")]
        Projet,
        [Description("publication")]
        Publication,
        [Description("événement")]
        Evenement
    }
}
