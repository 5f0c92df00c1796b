namespace Com.Brimedor.Domains.DTOs
{
    /// <summary>
    /// A stored document file; Data reads the file's bytes from Path.
    /// </summary>
    public class FileDto
    {
        public long Id { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public string ExtesionName { get; set; }
        public byte[] Data => Path is null ? null : File.ReadAllBytes(Path);
    }
}
