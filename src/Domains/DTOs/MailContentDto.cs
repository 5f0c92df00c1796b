namespace Com.Brimedor.Domains.Dtos
{
    /// <summary>
    /// Mutable class holding a mail's subject and body text.
    /// </summary>
    public class MailContentDto
    {
        public string Subject { get; set; }
        public string Content { get; set; }
    }
}
