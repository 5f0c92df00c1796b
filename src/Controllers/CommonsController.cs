/*
 * Serves document download and upload on absolute routes and hands each request to the common
 * service. Any exception is turned into a 400 response that carries the exception message. Both
 * actions require authorization and skip AutoWrapper's response envelope, so the raw file bytes or
 * the service result reach the client unchanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AutoWrapper.Filters;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.Controllers
{
     [Route("[controller]"), ApiController]
     public class CommonsController : BaseController
     {
          private readonly ILogger<CommonsController> _logger;
          private readonly ICommonService _commonService;

          public CommonsController(ILogger<CommonsController> logger, ICommonService commonService)
          {
               _logger = logger;
               _commonService = commonService;
          }

          [Authorize]
          [AutoWrapIgnore]
          [HttpGet("/document/{id}/download")]
          [ProducesResponseType(typeof(File), 200)]
          public async Task<IActionResult> DownloadDocument(long id)
          {
               try
               {
                    var document = await _commonService.GetDocumentPath(id);
                    // No file name is passed, so the response gives the client no download name,
                    // and the content type is the generic binary one.
                    return File(document.Data, "application/octet-stream");
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [Authorize]
          [AutoWrapIgnore]
          [HttpPost("/document/upload")]
          [ProducesResponseType(typeof(FileDtoOut), 200)]
          public async Task<IActionResult> Upload([FromBody] UploadRequest request)
          {
               try
               {
                    // Whatever UploadFileAsync returns is sent back with a 200 status, and any
                    // exception it throws falls to the 400 handler below.
                    return Ok(await _commonService.UploadFileAsync(request));
               }
               catch (Exception e)
               {
            return BadRequest(new { message = e.Message });

               }
          }
     }
}
