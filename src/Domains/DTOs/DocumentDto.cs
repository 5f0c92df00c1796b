using Com.Brimedor.Domains.Dtos;

namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// Document view; ChampsReference is the document's reference (the field it fills, e.g.
    /// "emailHeader") and Source its stored location.
    /// </summary>
    public record DocumentDto
    {
        public long Id { get; set; }
        public long Size { get; set; }
        public string Extension { get; set; }
        public string MimeType { get; set; }
        public string Path { get; set; }
        public string Title { get; set; }
        public string Domain { get; set; }
        public string OldPath { get; set; }
        public string Thumbnail { get; set; }
        public string ChampsReference { get; set; }
        public string Source { get; set; }
        public bool IsOnline { get; set; }
        public UserDto User { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? LastModificationDate { get; set; }
    }
}
