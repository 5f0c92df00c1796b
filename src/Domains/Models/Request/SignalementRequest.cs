using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Creation adds the reported item, the parent report, the motive and the reported text.
/// </summary>
public class CreateSignalementRequest : SignalementRequest
{
    /// <summary>
    /// The reported comment or annotation item.
    /// </summary>
    public long? CommentOrAnnotationId { get; set; }

    /// <summary>
    /// The report this one answers, if any.
    /// </summary>
    public long? ParentId { get; set; }

    public string Motif { get; set; }

    /// <summary>
    /// Text of the reported item, quoted in the mails.
    /// </summary>
    public string AnnotationContent { get; set; }
}

/// <summary>
/// Raison must match a ReportingReason member, and AutreRaison is free text.
/// </summary>
public class SignalementRequest
{
    /// <inheritdoc cref="Raison" />
    [EnumValuesValidation(typeof(ReportingReason))]
    public string Raison { get; set; }

    /// <inheritdoc cref="AutreRaison" />
    public string AutreRaison { get; set; }
}
