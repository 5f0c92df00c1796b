using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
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

    /// <summary>
    /// With no setter, binding never fills Comment, so it stays null.
    /// </summary>
    public string Comment { get; }
}
