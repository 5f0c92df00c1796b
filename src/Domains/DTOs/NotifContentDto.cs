namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Same two fields as MailContentDto, kept as a separate type for in-app notifications.
    /// </summary>
    public class NotifContentDto
    {
        public string Subject { get; set; }
        public string Content { get; set; }
    }
}
