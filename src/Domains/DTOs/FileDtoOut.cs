namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// Answer to an upload: the document recorded for it, the stored file name and where it was written.
    /// </summary>
    public class FileDtoOut
    {
        public long Id { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
    }
}
