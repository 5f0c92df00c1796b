using System.Diagnostics;
using Xabe.FFmpeg;

namespace Com.Brimedor.Ffmpeg
{
    public static class FFmpegConfigurator
    {
        /// <summary>
        /// Resolves the FFmpeg folder under the Com.Brimedor project whether the process starts in
        /// that project, in the infrastructure project, or in their parent folder. This must run
        /// before any conversion in FileManager.
        /// </summary>
        public static void Configure()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            if (currentDirectory.EndsWith("Com.Brimedor.Infrastructure"))
                currentDirectory = currentDirectory.Replace("Com.Brimedor.Infrastructure", "Com.Brimedor");

            if (!currentDirectory.EndsWith("Com.Brimedor"))
                currentDirectory = Path.Combine(currentDirectory, "Com.Brimedor");

            currentDirectory = Path.Combine(currentDirectory, "FFmpeg");

            FFmpeg.SetExecutablesPath(currentDirectory);
            Debug.WriteLine($"FFmpeg configured at {currentDirectory}");
        }
    }
}
