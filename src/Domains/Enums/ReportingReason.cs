namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Reason given for a report; Autre goes with the free text of AutreRaison.
    /// </summary>
    public enum ReportingReason
    {
        Spam,
        Harcelement,
        ContenuInapproprie,
        Autre
    }
}
