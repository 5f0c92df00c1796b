/*
 * Static file helpers with no shared state; each call opens and closes its own streams. They write
 * files to disk from base64 text, an IFormFile or a sequence of chunks, delete files, and read
 * them back as data URIs. They also split data URIs into FileBase64, parse JSON files, download
 * URLs to disk and detect MIME types by extension through MimeKit. AssembleVideoAsync and
 * ConvertToHls drive FFmpeg through Xabe.FFmpeg and rely on the executables path that
 * FFmpegConfigurator.Configure sets.
 */
using System.Text.RegularExpressions;
using Com.Brimedor.Domains.Models;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Xabe.FFmpeg;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class FileManager
    {
        public static bool IsValidBase64(string file)
        {
            if (string.IsNullOrEmpty(file)) return false;

            // A buffer as long as the text is always large enough, because base64 decodes to fewer
            // bytes than characters; null, empty or malformed input gives false.
            var buffer = new Span<byte>(new byte[file.Length]);
            return Convert.TryFromBase64String(file, buffer, out _);
        }

        /// <summary>
        /// Overwrites any existing file of the same name (FileMode.Create). Throws FormatException
        /// if the string is not valid base64, before any file is created.
        /// </summary>
        public static async Task Upload(string file, string uploadsFolder, string uniqueFileName)
        {
            var bytes = Convert.FromBase64String(file);
            using (var fileStream = new FileStream(Path.Combine(uploadsFolder, uniqueFileName), FileMode.Create))
            {
                await fileStream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Streams the form file into the target, replacing any existing file of the same name.
        /// </summary>
        public static async Task Upload(IFormFile file, string uploadsFolder, string uniqueFileName)
        {
            using (var fileStream = new FileStream(Path.Combine(uploadsFolder, uniqueFileName), FileMode.Create))
                await file.CopyToAsync(fileStream);
        }

        public static void Delete(string path)
        {
            // A missing path is skipped without calling File.Delete.
            if (!File.Exists(path)) return;
            File.Delete(path);
        }

        public static string GetBase64Uri(string imgFile)
        {
            if (!File.Exists(imgFile)) return null;

            var ext = Path.GetExtension(imgFile).TrimStart('.');
            byte[] imageByte = File.ReadAllBytes(imgFile);
            // For photo.png this gives "data:image/png;base64," followed by the file bytes; a
            // missing file gives null.
            return "data:image/" + ext + ";base64," + Convert.ToBase64String(imageByte);
        }

        public static FileBase64 Serialize(this string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;

            // "data:image/png;base64,<payload>" gives MimeType image/png, Extension png and Base64
            // <payload>; any other text is returned whole in Base64; Name is never set. Without
            // Singleline the payload may not contain line breaks.
            var match = Regex.Match(base64, @"^data:(?<mime>[^;]+);base64,(?<data>.+)$");
            if (!match.Success)
                return new FileBase64 { Base64 = base64 };

            var mimeType = match.Groups["mime"].Value;

            return new FileBase64
            {
                MimeType = mimeType,
                Extension = mimeType.Split('/').Last(),
                Base64 = match.Groups["data"].Value
            };
        }

        public static T ParseJson<T>(this string filePath)
        {
            // A missing file gives default(T), which is null for reference types.
            if (!File.Exists(filePath)) return default(T);

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
        }

        public static async Task ConvertUrlFileTByteAsync(this string url, string outputPath, string filename)
        {
            using var downloader = new System.Net.WebClient();

            // The whole body is held in memory before it is written, overwriting
            // outputPath/filename.
            var file = await downloader.DownloadDataTaskAsync(url);

            await File.WriteAllBytesAsync(Path.Combine(outputPath, filename), file);
        }

        public static void Upload(string base64, object documentFolder, string filename)
        {
            // Convert.ToString turns a null folder into an empty string, so the file then lands in
            // the current directory.
            File.WriteAllBytes(Path.Combine(Convert.ToString(documentFolder), filename), Convert.FromBase64String(base64));
        }

        public static string GetContentType(this string filePath)
        {
            // Looked up from the extension only, so the file need not exist; an unknown extension
            // gives application/octet-stream, which IsVideo and IsAudio reject.
            return MimeKit.MimeTypes.GetMimeType(filePath);
        }

        /// <summary>
        /// Chunks are appended in the order the sequence yields them, so callers must pass them in
        /// upload order.
        /// </summary>
        public static async Task Upload(IEnumerable<IFormFile> fileParts, string uploadsFolder, string uniqueFileName)
        {
            // Création du chemin du fichier final
            var finalFilePath = Path.Combine(uploadsFolder, uniqueFileName);

            // Ouverture d'un fichier FileStream pour l'écriture
            using (var outputStream = new FileStream(finalFilePath, FileMode.Create))
            {
                // Parcours de chaque partie du fichier
                foreach (var formFile in fileParts)
                {
                    // Copie du contenu du fragment dans le fichier final
                    await formFile.CopyToAsync(outputStream);
                }
            }
        }

        public static async Task AssembleVideoAsync(string tempDir, string outputPath)
        {
            // ffmpeg expands a numbered pattern for images only: the segments are joined by name.
            var segments = Enumerable.Range(0, int.MaxValue).Select(i => $"{tempDir}/{i:D3}.ts").TakeWhile(File.Exists);
            // With 000.ts, 001.ts and 003.ts present, the input is concat:dir/000.ts|dir/001.ts,
            // because TakeWhile stops at the missing 002.ts.
            var inputPath = $"concat:{string.Join("|", segments)}";

            await FFmpeg.Conversions.New()
                .AddParameter($"-i \"{inputPath}\"")
                .SetOutput(outputPath)
                .Start();
        }

        public static async Task<string> ConvertToHls(string inputPath, string outputDir, string indexName)
        {
            if (IsVideo(inputPath))
            {
                // Joined by plain concatenation, so outputDir needs a trailing separator: "out/"
                // and "index.m3u8" give out/index.m3u8.
                var output = outputDir + indexName;

                // Encodes H.264 video at 30 fps and AAC audio at 48 kHz, cut into 10-second
                // segments; -hls_list_size 0 keeps every segment in the playlist.
                await FFmpeg.Conversions.New()
                    .AddParameter($"-i \"{inputPath}\" -c:v libx264 -r 30 -c:a aac -ar 48000 -hls_time 10 -hls_list_size 0 -f hls")
                    .SetOutput(output)
                    .Start();

                return output;
            }

            // A file that is not video runs no conversion, and callers get an empty string instead
            // of a playlist path.
            return "";
        }

        public static bool IsVideo(string filePath)
        {
            // Judged from the extension's MIME type, not from the file contents.
            string contentType = GetContentType(filePath);
            return contentType.StartsWith("video/");
        }

        public static bool IsAudio(string filePath)
        {
            string contentType = GetContentType(filePath);
            return contentType.StartsWith("audio/");
        }
    }
}
