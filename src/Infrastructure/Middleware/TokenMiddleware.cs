/*
 * Resolves the caller for each request from the bearer token, through AccountUtil and the user
 * repository, and leaves the identity in HttpContext.Items, where AuthorizeAttribute looks for it.
 */
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Impls;

namespace Com.Brimedor.Infrastructure.Middleware
{
    /// <summary>
    /// Reads "Authorization: Bearer &lt;token&gt;"; when the token is valid and its user exists, sets
    /// HttpContext.Items["UserIdentity"], ["UserId"] and ["UserRole"]. Otherwise the request goes on
    /// without an identity.
    /// </summary>
    public class TokenMiddleware
    {
        /// <summary>
        /// The trailing space belongs to the prefix, so slicing at its length drops "Bearer " and
        /// Trim removes any extra spaces.
        /// </summary>
        private const string Scheme = "Bearer ";
        private readonly RequestDelegate _next;

        public TokenMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// Scoped services come in as InvokeAsync parameters, resolved per request, since the
        /// middleware itself is built once.
        /// </summary>
        public async Task InvokeAsync(HttpContext context, AccountUtil accountUtil, UnitOfWork unitOfWork)
        {
            string header = context.Request.Headers.Authorization;
            if (header != null && header.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
            {
                var userId = accountUtil.GetUserIdFromToken(header[Scheme.Length..].Trim());
                if (userId != null)
                {
                    var identity = (await unitOfWork.UserRepository.GetByIdOrDefault(userId)).AsUserIdentity();
                    if (identity != null)
                    {
                        context.Items["UserIdentity"] = identity;
                        context.Items["UserId"] = identity.Id;
                        context.Items["UserRole"] = identity.Role?.ToString();
                    }
                }
            }
            // Reached on every path, so requests without a valid identity still go on;
            // AuthorizeAttribute answers 401 to them later.
            await _next(context);
        }
    }
}
