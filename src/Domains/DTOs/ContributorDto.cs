/*
 * Defines two contributor records, one full and one light, both tied to an article through
 * ArticleLightDto and carrying the contributor's documents. Being records, they compare by value,
 * not by reference.
 */
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos {

    public record ContributorDto {
        public long Id { get; set; }
        public string Fullname { get; set; }
        public string Email { get; set; }
        public string? Resource { get; set; }
        public List<string> Links { get; set; }
        public UserLightDto User { get; set; }
        public ArticleLightDto Article { get; set; }
        /// <summary>
        /// Status here is free text, unlike the Status enum that CommentDto uses.
        /// </summary>
        public string Status { get; set; }
        public List<DocumentDto> ContributorDocuments { get; set; }
        public string UserId { get; set; }
        public string Serie { get; set; }
        public string Surname { get; set; }
        public string Picture { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? LastModificationDate { get; set; }

    }

    /// <summary>
    /// Has the same fields as ContributorDto except Links, User and UserId. The two records share
    /// no base type, so a field added to one must be added to the other by hand.
    /// </summary>
    public record ContributorLightDto {
        public long Id { get; set; }
        public string Fullname { get; set; }
        public string Email { get; set; }
        public string Status { get; set; }
        public string? Resource { get; set; }
        public ArticleLightDto Article { get; set; }
        public List<DocumentDto> ContributorDocuments { get; set; }
        public string Serie { get; set; }
        public string Surname { get; set; }
        public string Picture { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? LastModificationDate { get; set; }

    }

}
