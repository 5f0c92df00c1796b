using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains.Enums;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Comment is required; Sources may be left out.
/// </summary>
public class CommentRequest
{
    [Required]
    public string Comment { get; set; }

    public List<DocumentRequest> Sources { get; set; }

    /// <summary>
    /// Parent comment when this is a reply.
    /// </summary>
    public long? ParentId { get; set; }

    /// <summary>
    /// When true, no live notification is pushed.
    /// </summary>
    public bool IsStatique { get; set; }
}

/// <summary>
/// Id is nullable, so a document may arrive with or without an existing identifier.
/// </summary>
public class DocumentRequest
{
    public long? Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Both properties carry the same rule: exactly one of SourceUrl or ContentBase64 must be set,
    /// never both or neither.
    /// </summary>
    [Com.Brimedor.Infrastructure.Helpers.ExclusiveProperty("SourceUrl", "ContentBase64", ErrorMessage = "Spécifiez exactement une source URL ou un contenu Base64. Non pas les deux.")]
    public string SourceUrl { get; set; }
    [Com.Brimedor.Infrastructure.Helpers.ExclusiveProperty("SourceUrl", "ContentBase64", ErrorMessage = "Spécifiez exactement une source URL ou un contenu Base64. Non pas les deux.")]
    public string ContentBase64 { get; set; }

    public string Reference { get; set; }
    public string Type { get; set; }
    /// <summary>
    /// Kept as is (SourceUrl) when updating an article's documents.
    /// </summary>
    public bool oldDocument { get; set; }

    /// <summary>
    /// Annotation item fields: description, commentary, status and file.
    /// </summary>
    public string Description { get; set; }
    public string Commentary { get; set; }
    public Status StatusType { get; set; }
    public IFormFile Url { get; set; }
}

public class LikerRequest
{
    public bool IsLike { get; set; }
}

public class VoteRequest
{
    /// <summary>
    /// A missing value binds as false, which counts as not approved.
    /// </summary>
    public bool Aproved { get; set; }

    public string Comment { get; set; }
}
