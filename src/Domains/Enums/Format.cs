namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Format of an article's content; each file sent for a format must be of the matching MIME family.
    /// </summary>
    public enum Format
    {
        Video,
        Audio,
        Image,
        Text,
        Html,
        SubTitle
    }

    /// <summary>
    /// How many files an upload must carry for each format it names.
    /// </summary>
    public static class FormatExtensions
    {
        /// <summary>
        /// Every format takes exactly one file; an undefined value throws.
        /// </summary>
        public static int Quantity(this Format format) => format switch
        {
            Format.Video => 1,
            Format.Audio => 1,
            Format.Image => 1,
            Format.Text => 1,
            Format.Html => 1,
            Format.SubTitle => 1,
            _ => throw new ArgumentOutOfRangeException(nameof(format), format, null)
        };
    }
}
