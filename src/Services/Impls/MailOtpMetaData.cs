namespace Com.Brimedor.Services.Impls;

/// <summary>
/// What the one-time-code mail tells its recipient.
/// </summary>
public class MailOtpMetaData
{
    public string Email { get; set; }
    public string Username { get; set; }
    public string Otp { get; set; }
    public DateTime ExpiredTime { get; set; }
    public string UrlToConfirmMail { get; set; }
}
