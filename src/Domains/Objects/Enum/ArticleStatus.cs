namespace Com.Brimedor.Domains.Objects.Enum
{
    /// <summary>
    /// Stages of an article as shown in lists: being created, active, being funded, retained.
    /// </summary>
    public enum ArticleStatus
    {
        Creation,
        Actif,
        Financement,
        Retenu
    }
}
