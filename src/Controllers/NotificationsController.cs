/*
 * Lists notifications page by page and sends read-state toggle requests for single notifications,
 * under the /Notifications route. Each action passes the UserIdentity read from HttpContext.Items
 * to the notification service along with the request data. Any exception thrown by the service
 * becomes a 400 response carrying its message.
 */
using System;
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
     public class NotificationsController : BaseController
     {
          private readonly ILogger<NotificationsController> _logger;
          private readonly INotificationService _NotificationService;

          public NotificationsController(ILogger<NotificationsController> logger, INotificationService Notificationservice)
          {
               _logger = logger;
               _NotificationService = Notificationservice;
          }

          [HttpGet]
          [ProducesResponseType(typeof(PaginationResult<NotificationDto>), 200)]
          public async Task<IActionResult> GetAll([FromQuery] ListNotificationRequest request)
          {
               try
               {
                    return Ok(await _NotificationService.GetAllAsync(UserIdentity, request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpPost("{id}/toggle-read")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> ToggleRead(long id)
          {
               try
               {
                    return Ok(await _NotificationService.ToggleRead(UserIdentity, id));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }
     }
}
