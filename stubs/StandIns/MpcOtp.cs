// Stand-in for the MPC key service's one-time-code API (UserService's mpcBaseUrl): POST /otp
// issues a code for a seed and user, POST /otp_checking checks it and answers the hashed user id
// and the public key of the seed.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace Brimedor.StandIns;

public static class MpcOtp
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(30);

    private sealed record IssuedCode(string UserId, string Seed, string Otp, DateTimeOffset IssuedAt)
    {
        public DateTimeOffset ExpiresAt => IssuedAt + Lifetime;
    }

    // Last code issued per user id and seed; a code is removed once checked successfully.
    private static readonly ConcurrentDictionary<(string User, string Seed), IssuedCode> Codes = new();
    private static readonly ConcurrentDictionary<string, IssuedCode> LastByUser = new();

    public static void MapMpcOtp(this WebApplication app)
    {
        // Form fields: seed, user_id. Answers the code as plain text.
        app.MapPost("/otp", async (HttpRequest request) =>
        {
            var (seed, userId, _, error) = await ReadAsync(request);
            if (error != null) return error;

            var code = new IssuedCode(userId, seed, RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6"), DateTimeOffset.UtcNow);
            Codes[(userId, seed)] = code;
            LastByUser[userId] = code;
            return Results.Text(code.Otp, "text/plain");
        });

        // Form fields: seed, user_id, otp. Answers { hashed_user_id, public_key } or 400.
        app.MapPost("/otp_checking", async (HttpRequest request) =>
        {
            var (seed, userId, otp, error) = await ReadAsync(request);
            if (error != null) return error;
            if (string.IsNullOrEmpty(otp))
                return Results.BadRequest(new { error = "otp is required" });

            if (!Codes.TryGetValue((userId, seed), out var code) || code.Otp != otp.Trim()
                || code.ExpiresAt < DateTimeOffset.UtcNow
                || !Codes.TryRemove(new KeyValuePair<(string, string), IssuedCode>((userId, seed), code)))
                return Results.BadRequest(new { error = "invalid or expired otp" });

            return Results.Json(new Dictionary<string, string>
            {
                ["hashed_user_id"] = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(userId))),
                ["public_key"] = PublicKeyOf(seed),
            });
        });

        // For tests: the last code issued to a user.
        app.MapGet("/otp/last", (string user) =>
            LastByUser.TryGetValue(user, out var code)
                ? Results.Json(new Dictionary<string, object>
                {
                    ["user_id"] = code.UserId,
                    ["seed"] = code.Seed,
                    ["otp"] = code.Otp,
                    ["issued_at"] = code.IssuedAt,
                    ["expires_at"] = code.ExpiresAt,
                    ["used"] = !Codes.TryGetValue((code.UserId, code.Seed), out var open) || open != code,
                })
                : Results.NotFound(new { error = $"no code issued for {user}" }));
    }

    private static async Task<(string Seed, string UserId, string? Otp, IResult? Error)> ReadAsync(HttpRequest request)
    {
        if (!request.HasFormContentType)
            return ("", "", null, Results.BadRequest(new { error = "expected a form-url-encoded body" }));

        var form = await request.ReadFormAsync();
        var seed = form["seed"].ToString().Trim();
        var userId = form["user_id"].ToString().Trim();
        if (seed.Length == 0 || userId.Length == 0)
            return (seed, userId, null, Results.BadRequest(new { error = "seed and user_id are required" }));
        return (seed, userId, form["otp"].ToString(), null);
    }

    /// <summary>
    /// The uncompressed secp256k1 public key (hex, 04 || X || Y) whose private key is SHA-256 of the seed.
    /// </summary>
    private static string PublicKeyOf(string seed)
    {
        var curve = ECCurve.CreateFromFriendlyName("secp256k1");
        using var key = ECDsa.Create(new ECParameters
        {
            Curve = curve,
            D = SHA256.HashData(Encoding.UTF8.GetBytes(seed)),
        });
        var q = key.ExportParameters(false).Q;
        return "04" + Convert.ToHexStringLower(q.X!) + Convert.ToHexStringLower(q.Y!);
    }
}
