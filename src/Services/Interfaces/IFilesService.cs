namespace Com.Brimedor.Services.Interfaces
{
    public interface IFilesService
    {
        /// <summary>
        /// Uploads a content (base64, data URI or text) to Cloudinary and answers its address.
        /// </summary>
        Task<string> UploadImageToCloudinary(string base64OrText, string reference);
    }
}
