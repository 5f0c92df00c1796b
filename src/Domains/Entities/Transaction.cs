using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Domains.Entities
{
    /// <summary>
    /// A payment transaction a notification may refer to (Notification.TransactionId).
    /// </summary>
    public class Transaction
    {
        [Key]
        public long Id { get; set; }
    }
}
