using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;

namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// CountRequest Class
/// </summary>
public class CountRequest
{
    /// <summary>
    /// The Role
    /// </summary>
    [EnumValuesValidation(typeof(Role))]
    public string Role { get; set; }
}
