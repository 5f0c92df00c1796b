using Com.Brimedor.Domains.Models;

namespace Com.Brimedor.Services.Utils
{
    public static class FileBase64Extensions
    {
        /// <summary>
        /// The bytes of the file's base64 content.
        /// </summary>
        public static byte[] Base64ByteArr(this FileBase64 file) => Convert.FromBase64String(file.Base64);
    }
}
