/*
 * The same three timestamps as a record, so instances compare by value.
 */
namespace Com.Brimedor.Models
{
    public record Dates
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
