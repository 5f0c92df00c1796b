/*
 * Describes one notification passed from a Sender to a Receiver. It can point to an article,
 * document, transaction or comment, each by a nullable id set beside its DTO. Its core fields are
 * init-only, while the links and read state stay settable.
 */
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Domains.Dtos {
    public record NotificationDto {
        public long Id { get; init; }
        public string Subject { get; init; }
        public string Content { get; init; }
        public string Type { get; init; }
        public string Category { get; init; }
        public UserLightDto Sender { get; init; }
        public UserLightDto Receiver { get; init; }

        public DateTime CreatedAt { get; init; }
        public DateTime? ReadAt { get; init; }
        public long? ArticleId { get; set; }
        public string Code { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// IsRead and ReadAt are separate members, and nothing here keeps them in step.
        /// </summary>
        public bool IsRead { get; set; }
        public long? DocumentId { get; set; }
        public DocumentDto Document { get; set; }
        public long? TransactionId { get; set; }
        public TransactionDto Transaction { get; set; }
        public long? CommentId { get; set; }
        public CommentDto Comment { get; set; }
        public ArticleLightDto Article { get; set; }
        public string SubscribedUserId { get; set; }
        public UserLightDto SubscribedUser { get; set; }
        public DateTime? LastModificationDate { get; set; }
    }
}
