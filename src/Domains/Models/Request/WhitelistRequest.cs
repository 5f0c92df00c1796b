/*
 * Whitelist body with a user id and an email, named "user_id" and "email" in JSON under both
 * Newtonsoft.Json and System.Text.Json.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class WhitelistRequest
    {
        /// <summary>
        /// The user_id
        /// </summary>
        [JsonProperty("user_id")]
        [JsonPropertyName("user_id")]
        public string User_id { get; set; }
        /// <summary>
        /// The email
        /// </summary>
        [JsonProperty("email")]
        [JsonPropertyName("email")]
        public string email { get; set; }
    }
}
