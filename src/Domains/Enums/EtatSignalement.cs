namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// State of a report: waiting for a decision, then approved or rejected.
    /// </summary>
    public enum EtatSignalement
    {
        EnAttente,
        Approuver,
        Rejeter
    }
}
