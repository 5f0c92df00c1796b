namespace Com.Brimedor.Models.Enums
{
    /// <summary>
    /// Why files are uploaded to an article: the mail sent afterwards depends on it.
    /// </summary>
    public enum UploadType
    {
        CreateProject,
        CreateContribution
    }
}
