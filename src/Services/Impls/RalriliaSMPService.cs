/*
 * Calls an external HTTP service: `Login` posts configured credentials and returns an auth token,
 * and the other two calls send that token back in the same header, so a caller must log in first
 * and pass its result on. Each call creates and disposes its own `HttpClient`. Missing data leads
 * to null, an empty list or false instead of an exception.
 */
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using Com.Brimedor.Config;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Utils;
using System.Net;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Options;
using System.Net.Http.Headers;
using System.Net.Http;
using Com.Brimedor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace com.Brimedor.Services.Impls
{
    public class RalriliaSMPService : IRalriliaSMPService
    {
        public async Task<string> Login()
        {
            string api = $@"{_Constant.RalriliaSMP_BaseURL}{_Constant.RalriliaSMP_LoginEndpoint}";
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Credentials go as form-encoded fields, not JSON.
                HttpResponseMessage response = await client.PostAsync(api, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "email", _Constant.RalriliaSMP_Email },
                        { "password", _Constant.RalriliaSMP_Email_Password},
                    })
                );

                if (response != null)
                {
                    // get auth token from header, because it is returned in the header instead of body
                    IEnumerable<string> tokenHeaders;
                    bool hasTokenInHeader = response.Headers.TryGetValues(_Constant.RalriliaSMP_Login_AuthTokenHeaderName, out tokenHeaders);
                    // Takes the first value of the token header, or null when the header is
                    // absent.
                    return hasTokenInHeader ? tokenHeaders.FirstOrDefault() : default;
                }
            }
            // Reached only when `response` is null.
            return null;
        }

        public async Task<List<RalriliaSMPSubscription>> GetSubscriptionsByWalletAddress(string token, string walletAddress)
        {
            // The wallet address is appended straight onto the endpoint path.
            string api = $@"{_Constant.RalriliaSMP_BaseURL}{_Constant.RalriliaSMP_GetSubscriptionsEndpoint}{walletAddress}";
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add(_Constant.RalriliaSMP_Login_AuthTokenHeaderName, token);

                HttpResponseMessage response = await client.GetAsync(api);
                if (response != null && response.Content != null)
                {
                    string serializedString = await response.Content.ReadAsStringAsync();
                    dynamic responseObject = JsonConvert.DeserializeObject<dynamic>(serializedString);
                    // An absent `results` field or an empty `results` array both yield an empty
                    // list.
                    if(responseObject?.results == null || !responseObject.results.HasValues)
                        return new List<RalriliaSMPSubscription>();

                    // The `results` token is turned back into JSON text so it can be deserialized
                    // into the typed list.
                    string responseObjectStr = responseObject.results.ToString();
                    return JsonConvert.DeserializeObject<List<RalriliaSMPSubscription>>(responseObjectStr);
                }
            }
            return new List<RalriliaSMPSubscription>();
        }

        public async Task<bool> WhitelistAccount(string token, string walletAddress)
        {
            string api = $@"{_Constant.RalriliaSMP_BaseURL}{_Constant.RalriliaSMP_WhitelistAccountEndpoint}";

            var postData = new Dictionary<string, string>
            {
                { "userAddress", walletAddress },
            };

            // This body is JSON, e.g. {"userAddress":"..."}, unlike the form-encoded login.
            var json = System.Text.Json.JsonSerializer.Serialize(postData);
            var data = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Add(_Constant.RalriliaSMP_Login_AuthTokenHeaderName, token);

                HttpResponseMessage response = await client.PostAsync(api, data);

                // Only status 200 counts as success; e.g. a 201 or 204 reply returns false.
                return response?.StatusCode == HttpStatusCode.OK;
            }
        }
    }
}
