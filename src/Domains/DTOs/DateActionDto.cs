/*
 * Holds creation, update and deletion times, and UserDto inherits all three.
 */
namespace Com.Brimedor.Domains.Dtos
{
    public record DateActionDto
    {
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
