using System.Collections.Generic;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Request;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
///     Represents the request object for creating an annotation.
/// </summary>
public class CreateAnnotationRequest
{
    /// <summary>
    ///     Gets or sets the ID of the annotation.
    /// </summary>
    public string AnnotationId { get; set; }

    /// <summary>
    ///     Gets or sets the content of the annotation.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    ///     Gets or sets the text of the annotation.
    /// </summary>
    public string AnnotationText { get; set; }

    /// <summary>
    ///     Gets or sets the list of document requests associated with the annotation.
    /// </summary>
    public List<DocumentRequest> Sources { get; set; }

    /// <summary>
    ///     Gets or sets the card shown with the annotation: its object, charm, type, position and offsets.
    /// </summary>
    public string CardObject { get; set; }

    public string CardCharm { get; set; }

    public string CardType { get; set; }

    public CardPositionType CardPosition { get; set; }

    public double? CardTop { get; set; }

    public double? CardRight { get; set; }

    public double? CardBottom { get; set; }

    public double? CardLeft { get; set; }
}

/// <summary>
///     Represents a request to update an annotation item.
/// </summary>
public class UpdateAnnotationItemRequest
{
    /// <summary>
    ///     Gets or sets the content of the annotation item.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    ///     Gets or sets the new file of the annotation item.
    /// </summary>
    public IFormFile Url { get; set; }
}

/// <summary>
///     Represents the request object for updating the status of an annotation item.
/// </summary>
public class UpdateAnnotationItemStatusRequest
{
    /// <summary>
    ///     Gets or sets the status of the annotation item.
    /// </summary>
    [EnumValuesValidation(typeof(Status))]
    public string Status { get; set; }
}

/// <summary>
///     Represents a request for listing annotations.
/// </summary>
public class ListAnnotationRequest : PaginationRequest
{
    /// <summary>
    ///     Gets or sets the search query.
    /// </summary>
    public string Search { get; set; }

    /// <summary>
    ///     Gets or sets the list of annotation IDs.
    /// </summary>
    public List<string> AnnotationIds { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether the request is for history.
    /// </summary>
    public bool ForHistory { get; set; }
}
