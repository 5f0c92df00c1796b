using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Domains.Models.Request;

public class FormFileRequest
{
    /// <summary>
    /// Holds the chunk files of one upload, bound from form data.
    /// </summary>
    public List<IFormFile> MorceauxFiles { get; set; }
}
