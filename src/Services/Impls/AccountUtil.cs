using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Com.Brimedor.Models;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace Com.Brimedor.Services.Impls;

/// <summary>
/// The connexion token (a JWT signed with HMAC-SHA256 over the "Jwt:Secret" setting, at least
/// 32 characters) and the OAuth payload, AES-encrypted with the "OAuth:Key" setting.
/// </summary>
public class AccountUtil
{
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(7);
    private readonly IConfiguration _configuration;

    public AccountUtil(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    private SymmetricSecurityKey SigningKey =>
        new(Encoding.UTF8.GetBytes(_configuration["Jwt:Secret"]
            ?? throw new InvalidOperationException("The setting Jwt:Secret is missing.")));

    /// <summary>
    /// A signed token naming the user (sub) and its mail, valid for seven days.
    /// </summary>
    public string GetConnexionTokenOnly(UserIdentity user)
    {
        var claims = new List<Claim> { new(JwtRegisteredClaimNames.Sub, user.Id) };
        if (!string.IsNullOrEmpty(user.Mail))
        {
            claims.Add(new Claim(JwtRegisteredClaimNames.Email, user.Mail));
        }
        var token = new JwtSecurityToken(
            claims: claims,
            notBefore: DateTime.UtcNow,
            expires: DateTime.UtcNow.Add(TokenLifetime),
            signingCredentials: new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(token);
    }

    /// <summary>
    /// The user id a valid token names; null when the token is not signed with the secret,
    /// expired or malformed.
    /// </summary>
    public string GetUserIdFromToken(string token)
    {
        var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
        try
        {
            var principal = handler.ValidateToken(token, new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = SigningKey,
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.FromMinutes(1)
            }, out _);
            return principal.FindFirst(JwtRegisteredClaimNames.Sub)?.Value;
        }
        catch (Exception e) when (e is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// Decrypts "iv:token" (both base64; AES-CBC, PKCS7 padding, the base64 key of the
    /// "OAuth:Key" setting) and reads the JSON it holds as a T.
    /// </summary>
    public T DecipherAndDeserialize<T>(string encodedData)
    {
        var separator = encodedData?.IndexOf(':') ?? -1;
        if (separator < 0)
        {
            throw new ArgumentException("The encrypted data must hold the iv and the token.", nameof(encodedData));
        }
        var iv = Convert.FromBase64String(encodedData[..separator]);
        var cipher = Convert.FromBase64String(encodedData[(separator + 1)..]);

        using var aes = Aes.Create();
        aes.Key = Convert.FromBase64String(_configuration["OAuth:Key"]
            ?? throw new InvalidOperationException("The setting OAuth:Key is missing."));
        var json = Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
        return JsonConvert.DeserializeObject<T>(json);
    }
}
