using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    /// <summary>
    /// Body sent to the key service to get a one-time code for a user and seed.
    /// </summary>
    public class MpcOtpRequest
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
        /// The email the code is sent to
        /// </summary>
        [JsonProperty("email")]
        [JsonPropertyName("email")]
        public string email { get; set; }
        /// <summary>
        /// The username shown in the mail
        /// </summary>
        [JsonProperty("username")]
        [JsonPropertyName("username")]
        public string username { get; set; }
    }
}
