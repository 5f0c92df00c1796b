/*
 * Gives the API controllers shared access to per-request user data that earlier pipeline code
 * stores in HttpContext.Items, plus logger, service and environment fields that only the
 * four-argument constructor fills.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using Com.Brimedor.Models;
using Com.Brimedor.Services.Interfaces;
using System;
using System.Security.Claims;

namespace Com.Brimedor.Controllers;

[ApiController]
public class BaseController : ControllerBase
{
    protected readonly ILogger Logger;
    protected readonly IArticleService _articleService;
    protected readonly IAnnotationService _annotationService;
    protected readonly IWebHostEnvironment HostingEnvironment;

    /// <summary>
    /// The derived controllers in this document call this constructor implicitly, so the protected
    /// fields stay null there and they keep their own logger and service fields.
    /// </summary>
    protected BaseController()
    {
    }

    protected BaseController(ILogger logger, IArticleService articleService, IAnnotationService annotationService, IWebHostEnvironment env)
    {
        Logger = logger;
        _articleService = articleService;
        _annotationService = annotationService;
        HostingEnvironment = env;
    }

    /// <summary>
    /// A missing item throws UnauthorizedAccessException, while an item that is present but is not
    /// a string yields null through the as cast.
    /// </summary>
    protected string UserId => (HttpContext.Items["UserId"] ?? throw new UnauthorizedAccessException()) as string;
    protected string UserRole=> (HttpContext.Items["UserRole"] ?? throw new UnauthorizedAccessException()) as string;
    /// <summary>
    /// Unlike UserId and UserRole, this never throws: a missing or differently typed item gives
    /// null.
    /// </summary>
    protected UserIdentity UserIdentity => HttpContext.Items["UserIdentity"] as UserIdentity;
}
