namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Extends the full profile with the signed-in user's token, its expiry and keys.
    /// </summary>
    public record UserConnected : UserDto
    {
        public string? AccessToken { get; set; }
        public DateTime TokenExpiration { get; set; }
        public string? HashedUserId { get; set; }
        public string? PublicKey { get; set; }
        /// <summary>
        /// Whether the user is new or known (BrimedorString.NEW_USER / OLD_USER).
        /// </summary>
        public string? Type { get; set; }
        public UserDto? User { get; set; }
    }
}
