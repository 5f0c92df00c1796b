namespace Com.Brimedor.Domains.Dtos {
    /// <summary>
    /// Notification record; ReadAt null means unread, and ArticleId stays settable after
    /// construction.
    /// </summary>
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
    }
}
