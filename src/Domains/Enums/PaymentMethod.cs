namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Means of a support payment; FinanceRequest.PaymentProvider carries its number.
    /// </summary>
    public enum PaymentMethod
    {
        Plan_Card,
        Bank_Transfer
    }
}
