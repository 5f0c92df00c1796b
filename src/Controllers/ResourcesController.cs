/*
 * Lists resource labels and adds new ones through ICommonService, the same service interface that
 * the commons controller uses. The listing action carries no [Authorize] attribute, while adding a
 * resource requires authorization. Both actions return the service result with a 200 status and
 * turn any exception into a 400 response carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AutoWrapper.Filters;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;

namespace Com.Brimedor.Controllers
{
     [Route("[controller]"), ApiController]
     public class ResourcesController : BaseController
     {
          private readonly ILogger<ResourcesController> _logger;
          private readonly ICommonService _ResourceService;

          public ResourcesController(ILogger<ResourcesController> logger, ICommonService Resourceservice)
          {
               _logger = logger;
               _ResourceService = Resourceservice;
          }

          [HttpGet]
          [ProducesResponseType(typeof(List<string>), 200)]
          public async Task<IActionResult> GetAll()
          {
               try
               {
                    return Ok(await _ResourceService.GetResources());
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [Authorize]
          [HttpPost]
          [ProducesResponseType(typeof(List<string>), 200)]
          public async Task<IActionResult> AddResource([FromBody] ResourceRequest request)
          {
               try
               {
                    return Ok(await _ResourceService.AddResource(request.Label));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }
     }
}
