/*
 * Body of a one-time code check: the seed, the user id and the code, each mapped to the same
 * snake_case name under both Newtonsoft.Json and System.Text.Json.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    /// <summary>
    /// A body without "seed" leaves Seed at 0, because long cannot be null.
    /// </summary>
    public class MpcOtpChecking
    {
        /// <summary>
        /// The seed
        /// </summary>
        [JsonProperty("seed")]
        [JsonPropertyName("seed")]
        public long Seed { get; set; }
        /// <summary>
        /// The user_id
        /// </summary>
        [JsonProperty("user_id")]
        [JsonPropertyName("user_id")]
        public string User_id { get; set; }
        /// <summary>
        /// The otp
        /// </summary>
        [JsonProperty("otp")]
        [JsonPropertyName("otp")]
        public string Otp { get; set; }
    }
}
