using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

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
