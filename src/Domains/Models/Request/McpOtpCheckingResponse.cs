using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    /// <summary>
    /// Reply from the key service after a one-time code is checked, with the hashed user id and a
    /// public key.
    /// </summary>
    public class McpOtpCheckingResponse
    {
        /// <summary>
        /// User Id hashed into Hexadecimal String
        /// </summary>
        [JsonProperty("hashed_user_id")]
        [JsonPropertyName("hashed_user_id")]
        public string HashedUserId { get; set; }
        /// <summary>
        /// The public_key
        /// </summary>
        [JsonProperty("public_key")]
        [JsonPropertyName("public_key")]
        public string PublicKey { get; set; }

        /// <summary>
        /// 0 when the check succeeded
        /// </summary>
        public int Code { get; set; }
        public string Msg { get; set; }
        /// <summary>
        /// What the key service answered
        /// </summary>
        public ResponseItem Response { get; set; }

        /// <summary>
        /// Body of the key service's answer to a code check
        /// </summary>
        public class ResponseItem
        {
            [JsonProperty("hashed_user_id")]
            [JsonPropertyName("hashed_user_id")]
            public string HashedUserId { get; set; }
            [JsonProperty("public_key")]
            [JsonPropertyName("public_key")]
            public string PublicKey { get; set; }
        }
    }
}
