// Stand-in for Stripe's payment-intent API (POST /v1/payment_intents, GET /v1/payment_intents/{id}),
// form-encoded as Stripe.net sends it. Intents are kept in memory and are never paid.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Brimedor.StandIns;

public static class Stripe
{
    private static readonly ConcurrentDictionary<string, Dictionary<string, object?>> Intents = new();

    public static void MapStripe(this WebApplication app)
    {
        app.MapPost("/v1/payment_intents", async (HttpRequest request) =>
        {
            if (!HasKey(request)) return NoKey();
            var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;

            if (!long.TryParse(form["amount"], out var amount))
                return StripeError(StatusCodes.Status400BadRequest, "parameter_missing", "amount", "Missing required param: amount.");
            if (amount < 1)
                return StripeError(StatusCodes.Status400BadRequest, "parameter_invalid_integer", "amount", "This value must be greater than or equal to 1.");
            var currency = form["currency"].ToString().ToLowerInvariant();
            if (currency.Length == 0)
                return StripeError(StatusCodes.Status400BadRequest, "parameter_missing", "currency", "Missing required param: currency.");

            var metadata = new Dictionary<string, string>();
            var methodTypes = new List<string>();
            bool? automaticMethods = null;
            foreach (var (key, value) in form)
            {
                var bracket = Regex.Match(key, @"^(\w+)\[([^\]]*)\]$");
                if (!bracket.Success) continue;
                switch (bracket.Groups[1].Value)
                {
                    case "metadata": metadata[bracket.Groups[2].Value] = value.ToString(); break;
                    case "payment_method_types" or "allowed_payment_method_types": methodTypes.Add(value.ToString()); break;
                    case "automatic_payment_methods" when bracket.Groups[2].Value == "enabled":
                        automaticMethods = bool.TryParse(value, out var enabled) && enabled; break;
                }
            }
            if (methodTypes.Count == 0) methodTypes.Add("card");

            var id = "pi_" + RandomToken(12);
            var intent = new Dictionary<string, object?>
            {
                ["id"] = id,
                ["object"] = "payment_intent",
                ["amount"] = amount,
                ["amount_capturable"] = 0,
                ["amount_received"] = 0,
                ["automatic_payment_methods"] = automaticMethods is null ? null : new Dictionary<string, object> { ["enabled"] = automaticMethods.Value },
                ["capture_method"] = Value(form, "capture_method") ?? "automatic",
                ["client_secret"] = $"{id}_secret_{RandomToken(12)}",
                ["confirmation_method"] = Value(form, "confirmation_method") ?? "automatic",
                ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["currency"] = currency,
                ["customer"] = Value(form, "customer"),
                ["description"] = Value(form, "description"),
                ["livemode"] = false,
                ["metadata"] = metadata,
                ["payment_method"] = null,
                ["payment_method_types"] = methodTypes,
                ["receipt_email"] = Value(form, "receipt_email"),
                ["statement_descriptor"] = Value(form, "statement_descriptor"),
                ["status"] = "requires_payment_method",
            };
            Intents[id] = intent;
            return Results.Json(intent);
        });

        app.MapGet("/v1/payment_intents/{id}", (HttpRequest request, string id) =>
        {
            if (!HasKey(request)) return NoKey();
            return Intents.TryGetValue(id, out var intent)
                ? Results.Json(intent)
                : StripeError(StatusCodes.Status404NotFound, "resource_missing", "intent", $"No such payment_intent: '{id}'");
        });
    }

    private static string? Value(IFormCollection form, string key) =>
        form.TryGetValue(key, out var value) && value.ToString().Length > 0 ? value.ToString() : null;

    /// <summary>Stripe's clients send the secret key as a bearer token (or as basic auth user name).</summary>
    private static bool HasKey(HttpRequest request)
    {
        var authorization = request.Headers.Authorization.ToString();
        return authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && authorization.Length > 7
               || authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase);
    }

    private static IResult NoKey() =>
        Results.Json(new { error = new { type = "invalid_request_error", message = "You did not provide an API key." } },
            statusCode: StatusCodes.Status401Unauthorized);

    private static IResult StripeError(int status, string code, string param, string message) =>
        Results.Json(new { error = new { type = "invalid_request_error", code, param, message } }, statusCode: status);

    private static string RandomToken(int bytes) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).Replace("+", "").Replace("/", "").TrimEnd('=');
}
