/*
 * Holds login data sent by a client. OAuthRequest maps camel-case JSON keys to its properties
 * through Newtonsoft attributes, so renaming a property leaves the wire name unchanged.
 * EncryptedData carries an Iv and a Token, which its EncodedData property joins into one string.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request;

public class OAuthRequest
{
    /// <summary>
    /// Address is the only required field of OAuthRequest, so a body missing it fails model
    /// validation while every other key may be left out.
    /// </summary>
    [JsonProperty("address")]
    [Required]
    public string Address { get; set; }

    [JsonProperty("appState")]
    public string AppState { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("aggregateVerifier")]
    public string AggregateVerifier { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("profileImage")]
    public string ProfileImage { get; set; }

    [JsonProperty("typeOfLogin")]
    public string TypeOfLogin { get; set; }

    [JsonProperty("verifier")]
    public string Verifier { get; set; }

    [JsonProperty("verifierId")]
    public string VerifierId { get; set; }

    [JsonProperty("dappShare")]
    public string DappShare { get; set; }

    [JsonProperty("oAuthIdToken")]
    public string OAuthIdToken { get; set; }

    [JsonProperty("oAuthAccessToken")]
    public string OAuthAccessToken { get; set; }

    /// <summary>
    /// A missing isMfaEnabled key stays false and a missing loginStep stays 0, since both are
    /// non-nullable value types.
    /// </summary>
    [JsonProperty("isMfaEnabled")]
    public bool IsMfaEnabled { get; set; }

    [JsonProperty("idToken")]
    public string IdToken { get; set; }

    [JsonProperty("childFirstname")]
    public string ChildFirstname { get; set; }

    [JsonProperty("childLastname")]
    public string ChildLastname { get; set; }

    /// <summary>
    /// Step of the sign-up the user has reached.
    /// </summary>
    [JsonProperty("loginStep")]
    public int LoginStep { get; set; }

    [JsonProperty("referralCode")]
    public string ReferralCode { get; set; }
}

public class EncryptedData
{
    /// <summary>
    /// Both parts are required, so EncodedData never has an empty side; Iv "a" and Token "b" give
    /// "a:b".
    /// </summary>
    [Required]
    public string Iv { get; set; }

    [Required]
    public string Token {  get; set; }    

    /// <summary>
    /// Iv and Token as one string, "{Iv}:{Token}", for AccountUtil.DecipherAndDeserialize.
    /// </summary>
    public string EncodedData => $"{Iv}:{Token}";
}
