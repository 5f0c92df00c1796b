using System;
using System.Collections.Generic;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Enums;
using Com.Brimedor.Models.Request;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Adds no members, so creation accepts exactly the fields of ArticleRequest and shares its
/// validation attributes.
/// </summary>
public class CreateArticleRequest : ArticleRequest
{
}

/// <summary>
/// Status must name a member of the Status enum; any other string fails model validation.
/// </summary>
public class UpdateStatusRequest
{
    /// <inheritdoc cref="Status" />
    [EnumValuesValidation(typeof(Status))]
    public string Status { get; set; }

    /// <summary>Why the status changes; quoted in the mails sent about it.</summary>
    public string Reason { get; set; }
}

/// <summary>
/// Each entry in Formats is checked against the Format enum, and each file request carries its own
/// list of chunk files.
/// </summary>
public class UploadFilesRequest
{
    /// <inheritdoc cref="Formats" />
    [EnumValuesValidation(typeof(Format))]
    public List<string> Formats { get; set; }


    /// <inheritdoc cref="Files" />
    public List<FormFileRequest> Files { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public List<string> FilesToDelete { get; set; }

    /// <summary>What the upload is for (a project or a contribution), which decides the mails sent.</summary>
    public UploadType UploadType { get; set; }
}

/// <summary>
/// Files bind directly from multipart form data, while Formats is validated against the Format
/// enum.
/// </summary>
public class UploadArticleFilesRequest
{
    /// <inheritdoc cref="Formats" />
    [EnumValuesValidation(typeof(Format))]
    public List<string> Formats { get; set; }


    /// <inheritdoc cref="Files" />
    public List<IFormFile> Files { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public List<string> FilesToDelete { get; set; }

    /// <summary>What the upload is for (a project or a contribution), which decides the mails sent.</summary>
    public UploadType UploadType { get; set; }
}

/// <summary>
/// Takes a single file per request, so a large upload is sent as several calls, each with one part.
/// </summary>
public class UploadArticleFilesByPartRequest
{
    /// <inheritdoc cref="Formats" />
    [EnumValuesValidation(typeof(Format))]
    public string Formats { get; set; }


    /// <inheritdoc cref="File" />
    public IFormFile File { get; set; }

    public FileInstanceDocument FileInstanceDocument { get; set; }

    /// <summary>Number of this part, from 1 to TotalPart; the last part triggers the concatenation.</summary>
    public int Part { get; set; }

    public int TotalPart { get; set; }

    public List<string> DocumentReferences { get; set; }

    /// <summary>Users told when the files are published.</summary>
    public List<string> FollowerIds { get; set; }
}

/// <summary>
/// Extension is not validated here, so any string, including null, reaches the handler.
/// </summary>
public class ConcatFileRequest
{
    /// <inheritdoc cref="Formats" />
    [EnumValuesValidation(typeof(Format))]
    public string Formats { get; set; }

    /// <inheritdoc cref="Extension" />
    public string Extension { get; set; }

    /// <summary>Parts are stored as "{BlobReference}_{n}", n from 1 to PartCount.</summary>
    public string BlobReference { get; set; }

    public int PartCount { get; set; }

    /// <summary>Reference given to the joined document.</summary>
    public string FileReference { get; set; }
}

/// <summary>
/// Adds Status and a draft cover to the shared article fields, so an update can stage a cover apart
/// from CoverBase64.
/// </summary>
public class UpdateArticleRequest : ArticleRequest
{
    /// <inheritdoc cref="Status" />
    [EnumValuesValidation(typeof(Status))]
    public string Status { get; set; }

    /// <summary>
    ///     Document BLOB Data
    ///     will be encode as Base64 by the browser
    /// </summary>
    public string CoverBase64Draft { get; set; }
}

/// <summary>
/// Base type for create and update; attributes on these members apply to both derived requests.
/// </summary>
public class ArticleRequest
{
    /// <summary>
    ///     Document BLOB Data
    ///     will be encode as Base64 by the browser
    /// </summary>
    public string CoverBase64 { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Single-precision float keeps only about seven significant digits, so large amounts lose
    /// cents.
    /// </summary>
    public float FundingAmount { get; set; }

    public float FundingCollected { get; set; }

    public List<string> ContributorIds { get; set; }

    public string Title { get; set; }

    /// <summary>
    /// Nullable so that an absent theme binds as null rather than 0.
    /// </summary>
    public long? ThemeId { get; set; }

    /// <inheritdoc cref="Regime" />
    [EnumValuesValidation(typeof(Regime))]
    public string Regime { get; set; }  

    /// <inheritdoc cref="IsFundingRequest" />
    public bool IsFundingRequest { get; set; }


    /// <inheritdoc cref="Formats" />
    [EnumValuesValidation(typeof(Format))]
    public List<string> Formats { get; set; }

    /// <inheritdoc cref="OtherFormat" />
    public string OtherFormat { get; set; }

    /// <inheritdoc cref="Resources" />
    public List<string> Resources { get; set; }


    /// <inheritdoc cref="OtherResource" />
    public string OtherResource { get; set; }


    /// <inheritdoc cref="Documents" />
    public List<DocumentRequest> Documents { get; set; }

    /// <inheritdoc cref="Sources" />
    public List<DocumentRequest> Sources { get; set; }

    /// <inheritdoc cref="ProposalId" />
    public string ProposalId { get; set; }

    /// <inheritdoc cref="DescriptionProposition" />
    public string DescriptionProposition { get; set; }

    /// <inheritdoc cref="TokenUri" />
    public string TokenUri { get; set; }

    /// <inheritdoc cref="TokenId" />
    public long? TokenId { get; set; }

    /// <inheritdoc cref="VideoUrl" />
    public string VideoUrl { get; set; }

    /// <inheritdoc cref="AudioUrl" />
    public string AudioUrl { get; set; }

    /// <inheritdoc cref="StartDate" />
    public DateTime? StartDate { get; set; }

    /// <summary>Tag names; unknown names create new tags.</summary>
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// Status accepts several values, and each one must match the Status enum.
/// </summary>
public class ListArticleRequest : PaginationRequest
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
    ///     value for filter ownerId
    /// </summary>
    public string OwnerId { get; set; }

    public long? ThemeId { get; set; }

    public List<string> Resources { get; set; }

    /// <summary>Descending order when true.</summary>
    public bool IsDescOrder { get; set; }
}
