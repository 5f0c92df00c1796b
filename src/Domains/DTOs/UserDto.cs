/*
 * Full user profile record that extends DateActionDto, so it also carries CreatedAt, UpdatedAt and
 * DeletedAt, and UserConnected derives from it. Most strings are nullable. Counters and lists are
 * not marked nullable, yet an unset counter reads as zero and an unset list as null.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Dtos
{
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
        /// <summary>
        /// Role holds one string while Roles holds a list of the Role type, and nothing links the
        /// two.
        /// </summary>
        public string? Role { get; set; }
        public int Step { get; set; }
        public bool VoteEnabled { get; set; }
        public List<DocumentDto> BibliographySources { get; set; }
        public string? UserName { get; set; }
        public string? Residence { get; set; }
        public string? OtherResidence { get; set; }
        public string? Residence2 { get; set; }
        public string? OtherResidence2 { get; set; }
        public List<string> Resources { get; set; }
        public string? OtherResource { get; set; }
        public List<Format> Formats { get; set; }
        public string? OtherFormat { get; set; }
        public string? Phone { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// NbArticles, NbFans, NbPdz and NbContributions are plain ints, so each defaults to 0 when
        /// not set.
        /// </summary>
        public int NbArticles { get; set; }
        public int NbFans { get; set; }
        public int NbPdz { get; set; }
        public int NbContributions { get; set; }
        public string? State { get; set; }
        public string? WaitingReasonLabel { get; set; }
        public string? WaitingReason { get; set; }
        public bool PonctualConnection { get; set; }
        public string? ValidationToken { get; set; }
        public DateTime? NextActionTime { get; set; }
        public long? UserInvitationTypeId { get; set; }
        public string? MyPortfolioLink { get; set; }
        /// <summary>
        /// Kept as a long count rather than a DateTime, unlike NextActionTime.
        /// </summary>
        public long? LastConnectionTimestamp { get; set; }
        public bool IsOnline { get; set; }
        public bool IsInactive { get; set; }
        public bool IsVerified { get; set; }
        public List<Role> Roles { get; set; }

    }
}
