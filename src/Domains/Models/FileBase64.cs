/*
 * Holds a file as base64 text, with its MIME type, extension and name.
 */
namespace Com.Brimedor.Domains.Models
{
    public class FileBase64
    {
        public string MimeType { get; set; }
        public string Extension { get; set; }
        public string Base64 { get; set; }
        public string Name { get; set; }
    }
}
