using System.Text;
using System.Text.Json;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Utilities.Common;
using Microsoft.Extensions.Configuration;

namespace Com.Brimedor.Services.Impls
{
    /// <summary>
    /// Uploads contents to Cloudinary's upload API (address and cloud from the settings
    /// "Cloudinary:BaseUrl" and "Cloudinary:CloudName").
    /// </summary>
    public class FilesService : IFilesService
    {
        private static readonly HttpClient Http = new();
        private readonly IConfiguration _configuration;

        public FilesService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// A data URI is sent as it is; base64 becomes a data URI of the type its first bytes show;
        /// any other text is sent as a text file. The reference names the upload (public_id),
        /// made unique so that an upload never replaces another.
        /// </summary>
        public async Task<string> UploadImageToCloudinary(string base64OrText, string reference)
        {
            var file = base64OrText ?? string.Empty;
            if (!file.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                file = FileManager.IsValidBase64(file)
                    ? $"data:{MimeOf(Convert.FromBase64String(file))};base64,{file}"
                    : $"data:text/plain;base64,{Convert.ToBase64String(Encoding.UTF8.GetBytes(file))}";

            var url = $"{_configuration["Cloudinary:BaseUrl"]?.TrimEnd('/')}/v1_1/{_configuration["Cloudinary:CloudName"]}/auto/upload";
            using var form = new MultipartFormDataContent
            {
                { new StringContent(file), "file" },
                { new StringContent($"{reference}_{Guid.NewGuid():N}"), "public_id" }
            };

            using var response = await Http.PostAsync(url, form);
            var answer = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new ApplicationEx($"Le fichier ({reference}) n'a pas pu être envoyé : {answer}");

            using var json = JsonDocument.Parse(answer);
            return json.RootElement.GetProperty("secure_url").GetString();
        }

        private static string MimeOf(byte[] bytes)
        {
            bool Starts(params byte[] magic) => bytes.Length >= magic.Length && bytes.AsSpan(0, magic.Length).SequenceEqual(magic);

            if (Starts(0x89, 0x50, 0x4E, 0x47)) return "image/png";
            if (Starts(0xFF, 0xD8, 0xFF)) return "image/jpeg";
            if (Starts(0x47, 0x49, 0x46, 0x38)) return "image/gif";
            if (Starts(0x25, 0x50, 0x44, 0x46)) return "application/pdf";
            if (Starts(0x52, 0x49, 0x46, 0x46) && bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 8, 4) == "WEBP") return "image/webp";
            return "application/octet-stream";
        }
    }
}
