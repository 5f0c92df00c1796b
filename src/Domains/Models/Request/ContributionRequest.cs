using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Request;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Every filter is optional; a null value binds when the client leaves the filter out.
/// </summary>
public class ListContributionRequest : PaginationRequest
{
    /// <summary>
    ///     value for filter on title,owner or theme name
    /// </summary>
    public string Search { get; set; }

    /// <summary>
    ///     value for filter on status
    /// </summary>
    [EnumValuesValidation(typeof(Status))]
    public List<string> Status { get; set; }

    /// <summary>
    ///     value for filter on articleId
    /// </summary>
    public long? ArticleId { get; set; }

    /// <summary>
    ///     value for filter on resources
    /// </summary>
    public List<string> Resources { get; set; }

    /// <summary>
    ///     value for filter on userId
    /// </summary>
    public string UserId { get; set; }

    /// <summary>
    ///     value for filter ownerId of article
    /// </summary>
    public string OwnerId { get; set; }
}

/// <summary>
/// Model validation rejects the request when Resource, Fullname or Email is missing or empty.
/// </summary>
public class ContributionRequest
{
    [Required]
    public string Resource { get; set; }

    [Required]
    public string Fullname { get; set; }

    [Required]
    public string Email { get; set; }

    /// <summary>
    /// Links and Documents are optional and may be null.
    /// </summary>
    public List<string> Links { get; set; }

    public List<DocumentRequest> Documents { get; set; }
}
