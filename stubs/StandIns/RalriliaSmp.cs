// Stand-in for the RalriliaSMP subscription API (RalriliaSMPService): login answering a token in
// the X-Auth-Token header, the subscriptions of a wallet, and the whitelisting of a wallet.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

namespace Brimedor.StandIns;

public static class RalriliaSmp
{
    public const string TokenHeader = "X-Auth-Token";

    private static readonly ConcurrentDictionary<string, DateTimeOffset> Tokens = new();
    private static readonly ConcurrentDictionary<string, List<Dictionary<string, string?>>> Subscriptions = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<string, DateTimeOffset> Whitelist = new(StringComparer.OrdinalIgnoreCase);

    private static readonly string[] SubscriptionFields =
    {
        "id", "tenantId", "accountId", "state", "planName", "productName", "phaseType", "billingPeriod",
        "startDate", "cancelDate", "nextInvoiceDate", "invoiceAmount", "invoiceCurrency",
    };

    public static void MapRalriliaSmp(this WebApplication app, string email, string password)
    {
        var group = app.MapGroup("/ralriliasmp");

        // Form fields: email, password. The token comes back in the X-Auth-Token header (and as access_token).
        group.MapPost("/login", async (HttpContext context) =>
        {
            if (!context.Request.HasFormContentType)
                return Results.BadRequest(new { error = "expected a form-url-encoded body" });
            var form = await context.Request.ReadFormAsync();
            if (!string.Equals(form["email"].ToString(), email, StringComparison.OrdinalIgnoreCase) || form["password"].ToString() != password)
                return Results.Json(new { error = "wrong email or password" }, statusCode: StatusCodes.Status401Unauthorized);

            var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24));
            Tokens[token] = DateTimeOffset.UtcNow;
            context.Response.Headers[TokenHeader] = token;
            return Results.Json(new { access_token = token });
        });

        group.MapGet("/subscriptions/{wallet}", (HttpContext context, string wallet) =>
        {
            if (!Authorized(context)) return Unauthorized();
            var list = Subscriptions.TryGetValue(wallet, out var found) ? found : new();
            lock (list) return Results.Json(new { results = list.ToArray() });
        });

        // For tests: adds a subscription (JSON with any of the subscription fields) to a wallet.
        group.MapPost("/subscriptions/{wallet}", async (HttpContext context, string wallet) =>
        {
            var body = await JsonSerializer.DeserializeAsync<Dictionary<string, JsonElement>>(context.Request.Body)
                       ?? new Dictionary<string, JsonElement>();
            var subscription = SubscriptionFields.ToDictionary(f => f, f =>
                body.FirstOrDefault(p => p.Key.Equals(f, StringComparison.OrdinalIgnoreCase)).Value is { ValueKind: not JsonValueKind.Undefined and not JsonValueKind.Null } v
                    ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText())
                    : null);
            subscription["id"] ??= Guid.NewGuid().ToString();
            subscription["accountId"] ??= wallet;
            subscription["startDate"] ??= DateTime.UtcNow.ToString("yyyy-MM-dd");

            var list = Subscriptions.GetOrAdd(wallet, _ => new());
            lock (list) list.Add(subscription);
            return Results.Json(subscription, statusCode: StatusCodes.Status201Created);
        });

        // JSON body { "userAddress": "..." }.
        group.MapPost("/whitelist", async (HttpContext context) =>
        {
            if (!Authorized(context)) return Unauthorized();
            string? address = null;
            try
            {
                using var body = await JsonDocument.ParseAsync(context.Request.Body);
                if (body.RootElement.ValueKind == JsonValueKind.Object && body.RootElement.TryGetProperty("userAddress", out var a))
                    address = a.GetString();
            }
            catch (JsonException)
            {
            }
            if (string.IsNullOrWhiteSpace(address))
                return Results.BadRequest(new { error = "userAddress is required" });

            var at = Whitelist.GetOrAdd(address.Trim(), DateTimeOffset.UtcNow);
            return Results.Ok(new { userAddress = address.Trim(), whitelistedAt = at });
        });

        // For tests: the whitelisted addresses.
        group.MapGet("/whitelist", () =>
            Results.Json(Whitelist.OrderBy(w => w.Value).Select(w => new { userAddress = w.Key, whitelistedAt = w.Value })));
    }

    private static bool Authorized(HttpContext context) =>
        Tokens.ContainsKey(context.Request.Headers[TokenHeader].ToString());

    private static IResult Unauthorized() =>
        Results.Json(new { error = $"missing or unknown {TokenHeader}" }, statusCode: StatusCodes.Status401Unauthorized);
}
