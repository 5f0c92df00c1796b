using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Full profile record inheriting CreatedAt, UpdatedAt and DeletedAt from DateActionDto, so
    /// record equality compares those too.
    /// </summary>
    public record UserDto: DateActionDto
    {
        public string? UserId { get; set; }
        public string? Firstname { get; set; }
        public string? Lastname { get; set; }
        public string? Title { get; set; }
        public string? Biography { get; set; }
        public string? Bibliography { get; set; }
        public string? TrainingSchool { get; set; }
        public string? Organisation { get; set; }
        public string? Email { get; set; }
        public string? Avatar { get; set; }
        public string? Role { get; set; }
        /// <summary>
        /// Non-nullable, so it defaults to 0 when not set.
        /// </summary>
        public int Step { get; set; }
        public bool VoteEnabled { get; set; }
        public List<DocumentDto> BibliographySources { get; set; }

    }
}
