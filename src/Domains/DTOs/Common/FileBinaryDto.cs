namespace Com.Brimedor.Domains.Dtos.Common
{
    /// <summary>
    /// A document's content for a mail: Data is the local file path (isListOfBinary false) or the
    /// remote source to link to (isListOfBinary true).
    /// </summary>
    public class FileBinaryDto
    {
        public FileBinaryDto(string data, bool isListOfBinary)
        {
            Data = data;
            this.isListOfBinary = isListOfBinary;
        }

        public string Data { get; set; }
        public bool? isListOfBinary { get; set; }
    }
}
