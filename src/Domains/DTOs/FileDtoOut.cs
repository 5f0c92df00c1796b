namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// Answer to an upload: the stored file name and where it was written.
    /// </summary>
    public class FileDtoOut
    {
        public string FileName { get; set; }
        public string Path { get; set; }
    }
}
