/*
 * Asks for a password reset by email; Newtonsoft.Json reads "email", and validation rejects a null
 * or empty value.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class RequestForResetPasswordRequest
    {
        /// <summary>
        /// The email
        /// </summary>
        [JsonProperty("email")]
        [Required]
        public string Email { get; set; }
    }
}
