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
    }
}
