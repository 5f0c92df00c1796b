/*
 * Trimmed user record holding identity, contact and display fields plus DeletedAt and
 * LastConnectionTimestamp. Comment authors and notification senders and receivers use it in place
 * of the full UserDto.
 */
namespace Com.Brimedor.Domains.Dtos
{
    public record UserLightDto
    {
        public string? UserId { get; set; }
        public string? Firstname { get; set; }
        public string? Lastname { get; set; }
        public string? Title { get; set; }
        public string? Email { get; set; }
        public string? Avatar { get; set; }
        public string? Role { get; set; }
        public bool VoteEnabled { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string? UserName { get; set; }
        public long? LastConnectionTimestamp { get; set; }

    }
}
