namespace Com.Brimedor.Utils
{
    public static class FileUtil
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        /// <summary>
        /// True when the content type of the extension (".png", ...) is an image type.
        /// </summary>
        public static bool IsValidImageContentType(string ext)
            => !string.IsNullOrEmpty(ext) && MimeKit.MimeTypes.GetMimeType("file" + ext).StartsWith("image/");

        /// <summary>
        /// True for the extensions of the usual web images (jpg, jpeg, png, gif, bmp, webp).
        /// </summary>
        public static bool IsImageFile(string ext)
            => !string.IsNullOrEmpty(ext) && ImageExtensions.Contains(ext.ToLowerInvariant());

        /// <summary>
        /// Writes the uploaded file at path, creating its folder; an existing file is replaced.
        /// </summary>
        public static async Task ProcessImageFile(IFormFile file, string path)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);

            using var stream = new FileStream(path, FileMode.Create);
            await file.CopyToAsync(stream);
        }
    }
}
