using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using Com.Brimedor.Infrastructure.Attributes;
using Com.Brimedor.Infrastructure.DataFilters;
using Com.Brimedor.Infrastructure.Filters;
using Com.Brimedor.Infrastructure.Helpers.Implementations;
using Com.Brimedor.Models;
using System;
using System.Security.Claims;

namespace Com.Brimedor.Controllers;

[ApiController]
public class BaseController : ControllerBase
{
    protected string UserId => (HttpContext.Items["UserId"] ?? throw new UnauthorizedAccessException()) as string;
    protected string UserRole=> (HttpContext.Items["UserRole"] ?? throw new UnauthorizedAccessException()) as string;
    protected UserIdentity UserIdentity => HttpContext.Items["UserIdentity"] as UserIdentity;
}
