namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// State of a support payment.
    /// </summary>
    public enum PaymentStatus
    {
        Not_Paid,
        Paid,
        Failed
    }
}
