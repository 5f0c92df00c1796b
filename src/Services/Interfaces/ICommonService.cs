using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Documents and resources, used by CommonsController and ResourcesController.
    /// </summary>
    public interface ICommonService
    {
        Task<IEnumerable<string>> AddResource(string newResource);
        Task<FileDto> GetDocumentPath(long documentId);
        Task<IEnumerable<string>> GetResources();
        Task<FileDtoOut> UploadFileAsync(UploadRequest request);
    }
}
