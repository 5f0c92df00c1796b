/*
 * Holds the one-time code, read from "otp" under both Newtonsoft.Json and System.Text.Json.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class McpOtpResponse
    {
        /// <summary>
        /// The otp
        /// </summary>
        [JsonProperty("otp")]
        [JsonPropertyName("otp")]
        public string Otp { get; set; }
    }
}
