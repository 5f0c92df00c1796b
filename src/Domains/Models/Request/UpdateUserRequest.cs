/*
 * Carries a user profile update as plain settable fields; none has a JSON name attribute, so each
 * binds under its property name. Role is the only field with a validation attribute,
 * EnumValuesValidation over the Role type.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Models.Request;

public class UpdateUserRequest
{
    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Title { get; set; }

    public string Biography { get; set; }
    
    public string Bibliography { get; set; }

    public List<DocumentRequest> BibliographySources { get; set; }
    
    public string TrainingSchool { get; set; }

    public string Organisation { get; set; }

    public string DDN { get; set; }

    public string PhoneNumber { get; set; }
    
    public string Email { get; set; }

    public string City { get; set; }

    public string Country { get; set; }

    public string Department { get; set; }

    public string AvatarBase64 { get; set; }

    [EnumValuesValidation(typeof(Role))]
    public string Role { get; set; }

    public string Password { get; set; }

    public string Username { get; set; }

    public string Location { get; set; }

    public string ReferralCode { get; set; }

    /// <summary>
    /// Nullable, so a body that leaves it out gives null rather than false.
    /// </summary>
    public bool? BoughtAlpha { get; set; }
    
}
