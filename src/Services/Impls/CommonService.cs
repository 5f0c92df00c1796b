/*
 * Stores and lists plain string resources, resolves a stored document record to an absolute file
 * path, and saves base64 uploads as files with matching document records. AddResource inserts a
 * value and then returns the full list through GetResources. UploadFileAsync writes the bytes to
 * disk first and only then adds a Document whose Path holds just the generated file name.
 * GetDocumentPath later turns such a stored name into a full path by prefixing "Files/".
 */
#pragma warning disable

using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models;
using Com.Brimedor.Services.Impls;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Services.Utils;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Transactions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Com.Brimedor.Services.Impls
{
    public partial class CommonService : ICommonService
    {

        public async Task<IEnumerable<string>> AddResource(string newResource)
        {
            await ResourceRepository.AddAsync(new Resource { Value = newResource });

            // The returned list is read back after the insert, so it already contains the new
            // value.
            return await GetResources();
        }
        public async Task<FileDto> GetDocumentPath(long documentId)
        {
            var document = await DocumentRepository.GetById(documentId);

            return new FileDto
            {
                Id = document.Id,
                Path = Path.GetFullPath("Files/" + document.Path),
                FileName = document.Name,
                ExtesionName = document.Extension
            };
        }

        public async Task<IEnumerable<string>> GetResources()
        {
            var resources = await ResourceRepository.GetAllAsync();

            return resources.Select(x => x.Value);
        }

        public async Task<FileDtoOut> UploadFileAsync(UploadRequest request)
        {
            string path = null;
            Document document = null;
            // Path.GetFileName drops any directory part, so "../a/report.pdf" keeps only
            // "report.pdf". Characters that are invalid in file names on the running platform are
            // then removed. The GUID prefix keeps two uploads with the same name apart, giving
            // "<guid>_report.pdf".
            var safeFileName = Guid.NewGuid() + "_" +
                   new string(Path.GetFileName(request.File.Name).Where(ch => !Path.GetInvalidFileNameChars().Contains(ch)).ToArray());

            // Only FileBase64 uploads are written. Any other file type leaves path and document
            // null, so the result has Id 0 and a null Path but still carries the generated
            // FileName.
            if (request.File is FileBase64)
            {
                var file = request.File as FileBase64;

                path = Path.Join(NetworkUtility.GetAppFiles(), safeFileName);
                await File.WriteAllBytesAsync(path, file.Base64ByteArr());
                document = await DocumentRepository.AddSync(new Document
                {
                    Name = file.Name,
                    Path = safeFileName,
                    Extension = file.Extension,
                    MimeType = file.MimeType,
                    Size = new FileInfo(path).Length
                });
            }

            Console.WriteLine(request.File.Name);

            return new FileDtoOut
            {
                Id = document?.Id ?? 0,
                FileName = safeFileName,
                Path = path
            };
        }
    }
}
