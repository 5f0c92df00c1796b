using Com.Brimedor.Domains.Models;

namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// Upload body: one file sent as base64 with its name.
    /// </summary>
    public class UploadRequest
    {
        public FileBase64 File { get; set; }
    }
}
