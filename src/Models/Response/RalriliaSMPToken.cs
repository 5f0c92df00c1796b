/*
 * Maps the JSON access_token field of a token response onto AccessToken.
 */
using Newtonsoft.Json;

namespace Com.Brimedor.Models.Response
{
    public class RalriliaSMPToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
