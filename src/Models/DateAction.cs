/*
 * Creation time, with update and deletion times left null until set.
 */
namespace Com.Brimedor.Models
{
    public class DateAction
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
