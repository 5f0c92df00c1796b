/*
 * Sets a password from a token; token and password are required, while the mail, read from "mail"
 * under Newtonsoft.Json, is optional.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Models.Request;

    public class SetPasswordRequest
    {
        [JsonProperty("token")]
        [Required]
        public string Token { get; set; }

        [JsonProperty("password")]
        [Required]
        public string Password { get; set; }

        /// <summary>
        /// Mail of the user whose password is set
        /// </summary>
        [JsonProperty("mail")]
        public string mail { get; set; }

    }
