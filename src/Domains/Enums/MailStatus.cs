namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Sending state of a queued mail (ScheduledMail.Status).
    /// </summary>
    public enum MailStatus
    {
        InProgress = 1,
        Sent = 2,
        Failed = 3
    }
}
