/*
 * Carries one comment as a record: its text, author, like and dislike counts, sources and reports.
 * ParentId and Replies let comments form a tree. Members declared init are fixed once the object
 * is built, while the set members can be filled in afterwards.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Dtos
{
    public record CommentDto
    {
        public long Id { get; init; }
        public string Content { get; init; }
        public UserLightDto User { get; init; }
        public int NbLike { get; init; }
        public int NbDislike { get; init; }
        public bool? IsLikedOrDisliked { get; set; }
        public List<DocumentDto> Sources { get; set; }
        public List<SignalementDto> Signalements { get; init; }
        public long ArticleId { get; set; }
        public Status Status { get; set; }
        public long? ParentId { get; set; }
        /// <summary>
        /// Each reply is itself a CommentDto, so replies can nest as deep as the data goes.
        /// </summary>
        public List<CommentDto> Replies { get; set; }
        /// <summary>
        /// First of the comment's documents.
        /// </summary>
        public DocumentDto Attachment { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? LastModificationDate { get; set; }
    }
}
