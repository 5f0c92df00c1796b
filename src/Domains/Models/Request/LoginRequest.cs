/*
 * Carries the email and password of a login body; Newtonsoft.Json reads the lower-case names, and
 * validation requires both values.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Models.Request;

    public class LoginRequest
    {
        [JsonProperty("email")]
        [Required]
        public string Email { get; set; }

        [JsonProperty("password")]
        [Required]
        public string Password { get; set; }

    }
