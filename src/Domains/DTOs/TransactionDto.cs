namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// Transaction linked to a notification, reduced to its key.
    /// </summary>
    public record TransactionDto
    {
        public long Id { get; set; }
    }
}
