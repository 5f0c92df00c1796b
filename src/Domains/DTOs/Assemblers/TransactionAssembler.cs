using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Maps transactions; a null source maps to null.
    /// </summary>
    public static class TransactionAssembler
    {
        public static TransactionDto ToTransactionDto(this Transaction t) => t is null ? null : new()
        {
            Id = t.Id
        };
    }
}
