using Com.Brimedor.Infrastructure.Helpers;

namespace Com.Brimedor.Utilities.Helpers
{
    public static class FilesHelper
    {
        private static readonly HttpClient Http = new();

        public static bool IsValidBase64(string file) => FileManager.IsValidBase64(file);

        /// <summary>
        /// Downloads an http(s) address and answers its content in base64. Anything else (an empty
        /// value, content already inline) is answered unchanged.
        /// </summary>
        public static async Task<string> ConvertHttpToByte(string url)
        {
            if (string.IsNullOrWhiteSpace(url)
                || !Uri.TryCreate(url, UriKind.Absolute, out var uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return url;

            var bytes = await Http.GetByteArrayAsync(uri);
            return Convert.ToBase64String(bytes);
        }
    }
}
