using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Adds no members, so creation uses the reason fields of SignalementRequest as they stand.
/// </summary>
public class CreateSignalementRequest : SignalementRequest
{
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
