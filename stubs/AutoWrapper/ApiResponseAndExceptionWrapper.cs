// Stand-in for AutoWrapper.Core's UseApiResponseAndExceptionWrapper middleware (AutoWrapper.Core is not served here).
using System.Net;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using AutoWrapper.Filters;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AutoWrapper
{
    public static class ApiResponseAndExceptionWrapperExtensions
    {
        /// <summary>
        /// Wraps MVC answers and exceptions in the envelope whose fields TResponse renames with
        /// [AutoWrapperPropertyMap].
        /// </summary>
        public static IApplicationBuilder UseApiResponseAndExceptionWrapper<TResponse>(this IApplicationBuilder app)
        {
            // Unlike AutoWrapper's own extension, which also accepts an AutoWrapperOptions
            // argument, this one takes none, so none of the library's options can be set here.
            var names = EnvelopeNames.For(typeof(TResponse));
            return app.Use(next => new ApiResponseAndExceptionWrapperMiddleware(next, names).InvokeAsync);
        }
    }

    /// <summary>The JSON names of the envelope fields, camel-cased like the rest of the API's JSON.</summary>
    internal sealed class EnvelopeNames
    {
        public string StatusCode { get; private init; }
        public string IsError { get; private init; }
        public string Message { get; private init; }
        public string Result { get; private init; }
        public string ResponseException { get; private init; }
        public string ExceptionMessage { get; private init; }
        public string Details { get; private init; }

        public static EnvelopeNames For(Type responseType)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in responseType?.GetProperties() ?? Array.Empty<PropertyInfo>())
            {
                var attribute = property.GetCustomAttribute<AutoWrapperPropertyMapAttribute>();
                if (attribute != null) map[attribute.Name] = property.Name;
            }

            string Name(string field) =>
                JsonNamingPolicy.CamelCase.ConvertName(map.TryGetValue(field, out var mapped) ? mapped : field);

            return new EnvelopeNames
            {
                StatusCode = Name("StatusCode"),
                IsError = Name("IsError"),
                Message = Name("Message"),
                Result = Name("Result"),
                ResponseException = Name("ResponseException"),
                ExceptionMessage = Name("ExceptionMessage"),
                Details = Name("Details"),
            };
        }
    }

    internal sealed class ApiResponseAndExceptionWrapperMiddleware
    {
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // Exception type names (of the exception or one of its base types) and the status they answer.
        private static readonly Dictionary<string, int> StatusByExceptionName = new()
        {
            ["ApplicationEx"] = StatusCodes.Status400BadRequest,
            ["ApiError"] = StatusCodes.Status400BadRequest,
            ["BrimedorClientException"] = StatusCodes.Status400BadRequest,
            ["FieldsValidationException"] = StatusCodes.Status400BadRequest,
            ["NotFoundException"] = StatusCodes.Status404NotFound,
            ["NoResultException"] = StatusCodes.Status404NotFound,
            ["KeyNotFoundException"] = StatusCodes.Status404NotFound,
            ["UnauthorizedAccessException"] = StatusCodes.Status401Unauthorized,
        };

        private readonly RequestDelegate _next;
        private readonly EnvelopeNames _names;

        public ApiResponseAndExceptionWrapperMiddleware(RequestDelegate next, EnvelopeNames names)
        {
            _next = next;
            _names = names;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            if (IsStreamingOrIgnored(context))
            {
                await _next(context);
                return;
            }

            var original = context.Response.Body;
            using var buffer = new MemoryStream();
            context.Response.Body = buffer;
            try
            {
                await _next(context);
            }
            catch (Exception ex) when (!context.Response.HasStarted && !IsIgnored(context.GetEndpoint()))
            {
                context.Response.Body = original;
                await WriteExceptionAsync(context, ex);
                return;
            }
            finally
            {
                context.Response.Body = original;
            }

            var endpoint = context.GetEndpoint();
            var status = context.Response.StatusCode;
            if (IsIgnored(endpoint)
                || endpoint?.Metadata.GetMetadata<ControllerActionDescriptor>() == null
                || status == StatusCodes.Status204NoContent || status == StatusCodes.Status304NotModified
                || !TryReadAnswer(context.Response.ContentType, buffer, out var answer))
            {
                buffer.Position = 0;
                await buffer.CopyToAsync(original, context.RequestAborted);
                return;
            }

            JsonObject envelope;
            if (status < 400)
            {
                envelope = new JsonObject
                {
                    [_names.StatusCode] = status,
                    [_names.IsError] = false,
                    [_names.Message] = $"{context.Request.Method} Request successful.",
                    [_names.Result] = answer,
                };
            }
            else
            {
                var message = MessageOf(answer) ?? ReasonPhrases.GetReasonPhrase(status);
                envelope = new JsonObject
                {
                    [_names.StatusCode] = status,
                    [_names.IsError] = true,
                    [_names.Message] = message,
                    [_names.ResponseException] = new JsonObject { [_names.ExceptionMessage] = message },
                };
                if (answer is JsonObject || answer is JsonArray) envelope[_names.Result] = answer;
            }

            await WriteEnvelopeAsync(context, status, envelope);
        }

        private async Task WriteExceptionAsync(HttpContext context, Exception exception)
        {
            exception = Unwrap(exception);
            var status = StatusOf(exception);

            var logger = context.RequestServices?.GetService<ILoggerFactory>()?.CreateLogger("AutoWrapper");
            if (status >= 500) logger?.LogError(exception, "Unhandled exception on {Path}", context.Request.Path);
            else logger?.LogInformation("{Type} on {Path}: {Message}", exception.GetType().Name, context.Request.Path, exception.Message);

            var error = new JsonObject { [_names.ExceptionMessage] = exception.Message };
            // The stack details are added when IHostEnvironment reports Development, where
            // AutoWrapper decides this with its IsDebug option instead.
            if (context.RequestServices?.GetService<IHostEnvironment>()?.IsDevelopment() == true)
                error[_names.Details] = exception.ToString();

            // The exception's own message is written for every status, 500 included, where
            // AutoWrapper shows a fixed generic text for unhandled exceptions outside debug mode.
            var envelope = new JsonObject
            {
                [_names.StatusCode] = status,
                [_names.IsError] = true,
                [_names.Message] = exception.Message,
                [_names.ResponseException] = error,
            };

            context.Response.Clear();
            await WriteEnvelopeAsync(context, status, envelope);
        }

        private static async Task WriteEnvelopeAsync(HttpContext context, int status, JsonObject envelope)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(envelope, JsonOptions);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength = bytes.Length;
            await context.Response.Body.WriteAsync(bytes, context.RequestAborted);
        }

        /// <summary>SignalR transports and ignored endpoints must not be buffered.</summary>
        private static bool IsStreamingOrIgnored(HttpContext context)
        {
            if (context.WebSockets.IsWebSocketRequest) return true;
            if (context.Request.Path.Value?.EndsWith("/negotiate", StringComparison.OrdinalIgnoreCase) == true) return true;
            if (context.Request.Headers.Accept.ToString().Contains("text/event-stream", StringComparison.OrdinalIgnoreCase)) return true;
            return IsIgnored(context.GetEndpoint());
        }

        private static bool IsIgnored(Endpoint endpoint) =>
            endpoint != null && endpoint.Metadata.Any(m =>
                m is AutoWrapIgnoreAttribute || m.GetType().Name is "HubMetadata" or "NegotiateMetadata");

        /// <summary>Reads a JSON, plain-text or empty answer; any other content type is left as it is.</summary>
        private static bool TryReadAnswer(string contentType, MemoryStream buffer, out JsonNode answer)
        {
            answer = null;
            if (buffer.Length == 0) return string.IsNullOrEmpty(contentType) || IsJson(contentType) || IsText(contentType);

            if (IsJson(contentType))
            {
                try
                {
                    answer = JsonNode.Parse(buffer.ToArray());
                    return true;
                }
                catch (JsonException)
                {
                    return false;
                }
            }

            if (IsText(contentType))
            {
                answer = JsonValue.Create(System.Text.Encoding.UTF8.GetString(buffer.ToArray()));
                return true;
            }

            return false;
        }

        private static string MediaType(string contentType) =>
            (contentType ?? "").Split(';')[0].Trim().ToLowerInvariant();

        private static bool IsJson(string contentType)
        {
            var media = MediaType(contentType);
            return media is "application/json" or "text/json" || media.EndsWith("+json");
        }

        private static bool IsText(string contentType) => MediaType(contentType) == "text/plain";

        /// <summary>The message a controller put in its error answer: the text itself, or its message/title field.</summary>
        private static string MessageOf(JsonNode answer)
        {
            if (answer is JsonValue value && value.TryGetValue<string>(out var text)) return text;
            if (answer is JsonObject obj)
            {
                foreach (var (key, node) in obj)
                {
                    if (key.Equals("message", StringComparison.OrdinalIgnoreCase) || key.Equals("title", StringComparison.OrdinalIgnoreCase))
                        if (node is JsonValue v && v.TryGetValue<string>(out var m)) return m;
                }
            }
            return null;
        }

        private static Exception Unwrap(Exception exception)
        {
            while (true)
            {
                if (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
                    exception = aggregate.InnerExceptions[0];
                else if (exception is TargetInvocationException { InnerException: not null } invocation)
                    exception = invocation.InnerException;
                else
                    return exception;
            }
        }

        /// <summary>
        /// AutoWrapper answers an exception that is not its ApiException with 500 (401 for
        /// UnauthorizedAccessException); this stub instead takes a StatusCode property between 400
        /// and 599. Failing that, it walks the exception's type and base types, using the name
        /// table or a class nested in HttpResponseException whose name is a status such as
        /// BadRequest, and only then falls back to 500.
        /// </summary>
        private static int StatusOf(Exception exception)
        {
            var declared = exception.GetType().GetProperty("StatusCode")?.GetValue(exception);
            if (declared is HttpStatusCode httpStatus) declared = (int)httpStatus;
            if (declared is int code && code >= 400 && code < 600) return code;

            for (var type = exception.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (StatusByExceptionName.TryGetValue(type.Name, out var status)) return status;
                // Nested classes named after a status, e.g. HttpResponseException.BadRequest.
                if (type.DeclaringType?.Name == "HttpResponseException" && Enum.TryParse<HttpStatusCode>(type.Name, out var named))
                    return (int)named;
            }
            return StatusCodes.Status500InternalServerError;
        }
    }
}
