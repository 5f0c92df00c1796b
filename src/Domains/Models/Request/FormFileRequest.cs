using System.Collections.Generic;
using Com.Brimedor.Domains.Enums;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Domains.Models.Request;

public class FormFileRequest
{
    /// <summary>
    /// Holds the chunk files of one upload, bound from form data.
    /// </summary>
    public List<IFormFile> MorceauxFiles { get; set; }

    /// <summary>
    /// The file as base64 (Source), its reference and extension, or as a form file (File) of a given Format.
    /// </summary>
    public string Source { get; set; }
    public string Reference { get; set; }
    public string Extension { get; set; }
    public IFormFile File { get; set; }
    public Format Format { get; set; }
}
