namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// What a notification is about, used to filter notification lists.
    /// </summary>
    public enum NotificationCategory
    {
        Projet,
        Commentaire,
        Contribution,
        Financement,
        Systeme
    }
}
