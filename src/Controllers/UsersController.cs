/*
 * Exposes the account operations over HTTP under the Users route. Each action passes its bound
 * body, query or route values to one IUserService call and answers 200 with the result. Each call
 * sits in a try/catch that turns any exception into a 400 whose body holds only a message field.
 * The class-level Authorize is the project's own attribute, brought in by the alias, not the
 * ASP.NET Core one. Some of the protected actions also pass UserIdentity, the signed-in caller, to
 * the service.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using AuthorizeAttribute = Com.Brimedor.Infrastructure.Helpers.AuthorizeAttribute;

namespace Com.Brimedor.Controllers
{
     /// <summary>
     /// Accounts: one action per IUserService method. Sign-up, log-in, one-time codes and password
     /// reset are open; the rest needs the token answered by those.
     /// </summary>
     [Route("[controller]"), ApiController]
     [Authorize]
     public class UsersController : BaseController
     {
          private readonly ILogger<UsersController> _logger;
          /// <summary>
          /// Every action delegates to this service. Apart from SetPassword filling in the mail,
          /// the controller adds no account logic of its own.
          /// </summary>
          private readonly IUserService _userService;

          public UsersController(ILogger<UsersController> logger, IUserService userService)
          {
               _logger = logger;
               _userService = userService;
          }

          /// <summary>
          /// Body of the sign-up by mail.
          /// </summary>
          public class CreateUserByMailRequest
          {
               /// <summary>
               /// Only this field is read, and it goes unchanged to CreateUserByMail.
               /// </summary>
               public string Mail { get; set; }
          }

          /// <summary>
          /// AllowAnonymous comes from ASP.NET Core, while the class-level Authorize is the aliased
          /// project attribute.
          /// </summary>
          [AllowAnonymous]
          [HttpPost("create-by-mail")]
          [ProducesResponseType(typeof(UserConnected), 200)]
          public async Task<IActionResult> CreateUserByMail([FromBody] CreateUserByMailRequest request)
          {
               // If request is null, reading request.Mail throws inside the try, so this case also
               // ends as a 400 with that exception's message.
               try
               {
                    return Ok(await _userService.CreateUserByMail(request.Mail));
               }
               catch (Exception e)
               {
                    // Every exception type is caught here, not only ApiError, and its Message is
                    // sent with status 400; the type and stack trace are not.
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpPost("set-password")]
          [ProducesResponseType(typeof(UserConnected), 200)]
          public async Task<IActionResult> SetPassword([FromBody] SetPasswordRequest request)
          {
               try
               {
                    // This must run before the service call. It overwrites any mail the body
                    // carried, so the service always receives the signed-in caller's mail.
                    request.mail = UserIdentity.Mail;
                    return Ok(await _userService.SetPassword(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("login")]
          [ProducesResponseType(typeof(UserConnected), 200)]
          public async Task<IActionResult> Login([FromBody] LoginRequest request)
          {
               try
               {
                    // The answer has the same UserConnected shape as sign-up and SetPassword.
                    return Ok(await _userService.LoginByMailAndPassword(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("oauth")]
          [ProducesResponseType(typeof(UserConnected), 200)]
          public async Task<IActionResult> GetOrCreateUserByAddress([FromBody] EncryptedData request)
          {
               try
               {
                    // The encrypted body goes to the service unopened; the controller never reads
                    // its fields.
                    return Ok(await _userService.GetOrCreateUserByAddress(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("otp")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> GetOtpByMail([FromBody] MpcOtpRequest request)
          {
               try
               {
                    return Ok(await _userService.GetOtpByMailAsync(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("otp-checking")]
          [ProducesResponseType(typeof(McpOtpCheckingResponse), 200)]
          public async Task<IActionResult> CheckOtp([FromBody] MpcOtpChecking request)
          {
               try
               {
                    // The answer is declared as McpOtpCheckingResponse rather than the bool that
                    // the otp action declares.
                    return Ok(await _userService.CheckOpt(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("request-reset-password")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> RequestForResetPassword([FromBody] RequestForResetPasswordRequest request)
          {
               try
               {
                    // Only Email is read from the body.
                    return Ok(await _userService.RequestForResetPassword(request.Email));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("reset-password")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> ResetPassword([FromBody] SetPasswordRequest request)
          {
               try
               {
                    // This takes the same body type as SetPassword, but mail is not replaced here;
                    // the request reaches ResetPassword exactly as sent.
                    return Ok(await _userService.ResetPassword(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [AllowAnonymous]
          [HttpPost("whitelist")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> Whitelist([FromBody] WhitelistRequest request)
          {
               try
               {
                    // The body is passed through untouched, and a bool is declared as the answer.
                    return Ok(await _userService.Whitelist(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpGet]
          [ProducesResponseType(typeof(PaginationResult<UserDto>), 200)]
          public async Task<IActionResult> GetAll([FromQuery] ListUserRequest request)
          {
               try
               {
                    // Query-string values bind into ListUserRequest, and the service decides the
                    // paging of the PaginationResult it returns.
                    return Ok(await _userService.GetAll(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          /// <summary>
          /// The literal segment count outranks the {id} template of GetUserById. A GET to
          /// Users/count therefore reaches this action, not a lookup of a user whose id is "count".
          /// </summary>
          [HttpGet("count")]
          [ProducesResponseType(typeof(int), 200)]
          public async Task<IActionResult> Count([FromQuery] CountRequest request)
          {
               try
               {
                    return Ok(await _userService.CountUsers(request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpGet("{id}")]
          [ProducesResponseType(typeof(UserDto), 200)]
          public async Task<IActionResult> GetUserById(string id)
          {
               try
               {
                    // Only the id is passed here; unlike the address lookup, no caller identity
                    // goes to the service.
                    return Ok(await _userService.GetUserById(id));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          /// <summary>
          /// The address/ prefix gives this route two segments, which keeps it apart from the
          /// single-segment {id} route.
          /// </summary>
          [HttpGet("address/{address}")]
          [ProducesResponseType(typeof(UserDto), 200)]
          public async Task<IActionResult> GetUserByAddress(string address)
          {
               try
               {
                    // The caller's identity is sent along with the address.
                    return Ok(await _userService.GetUserByAddress(UserIdentity, address));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          /// <summary>
          /// This single-segment route does not overlap {id}/step/{step}, which has three segments.
          /// </summary>
          [HttpPut("{address}")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> UpdateUser(string address, [FromBody] UpdateUserRequest request)
          {
               try
               {
                    // The arguments go to the service in this order: identity, route address, then
                    // body.
                    return Ok(await _userService.UpdateUser(UserIdentity, address, request));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          /// <summary>
          /// A step segment that is not a whole number fails binding. ApiController then answers
          /// 400 before the action runs, so that error comes from the framework and not from this
          /// catch.
          /// </summary>
          [HttpPut("{id}/step/{step}")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> UpdateUserStep(string id, int step)
          {
               try
               {
                    return Ok(await _userService.UpdateUserStep(id, step));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpPut("{id}/toggle-voting")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> ToggleVoting(string id)
          {
               try
               {
                    return Ok(await _userService.ToggleVoting(id));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          /// <summary>
          /// The literal "me" outranks {id} on DELETE, so Users/me always reaches this action and
          /// never deletes a user whose id is "me".
          /// </summary>
          [HttpDelete("me")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> DeleteMyAccount()
          {
               try
               {
                    // No id is sent; the service gets only the caller's identity.
                    return Ok(await _userService.DeleteMyAccount(UserIdentity));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }

          [HttpDelete("{id}")]
          [ProducesResponseType(typeof(bool), 200)]
          public async Task<IActionResult> DeleteUser(string id)
          {
               try
               {
                    // The id comes from the route alone, with no caller identity passed to the
                    // service.
                    return Ok(await _userService.DeleteUser(id));
               }
               catch (Exception e)
               {
                    return BadRequest(new { message = e.Message });
               }
          }
     }
}
