namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Identifies the file an upload (or each part of a split upload) belongs to.
/// </summary>
public class FileInstanceDocument
{
    public string Key { get; set; }
}
