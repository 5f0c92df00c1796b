namespace Com.Brimedor.Models.Response
{
    /// <summary>
    /// Subscription data returned by the RalriliaSMP service. Dates and amounts are kept as strings
    /// exactly as received, so they must be parsed before any comparison or arithmetic.
    /// </summary>
    public class RalriliaSMPSubscription
    {
        public string Id { get; set; }
        public string TenantId { get; set; }
        public string AccountId { get; set; }
        public string State { get; set; }
        public string PlanName { get; set; }
        public string ProductName { get; set; }
        public string PhaseType { get; set; }
        public string BillingPeriod { get; set; }
        public string StartDate { get; set; }
        public string CancelDate { get; set; }
        public string NextInvoiceDate { get; set; }
        public string InvoiceAmount { get; set; }
        public string InvoiceCurrency { get; set; }
    }
}
