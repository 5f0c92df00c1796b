namespace Com.Brimedor.Services.Utils
{
    public static class NetworkUtility
    {
        /// <summary>
        /// Full path of the "Files" folder (under the current directory) where uploaded files are
        /// kept; created when missing.
        /// </summary>
        public static string GetAppFiles()
        {
            var folder = Path.GetFullPath("Files");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
