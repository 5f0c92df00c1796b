using Com.Brimedor.Repositories;

namespace Com.Brimedor.Services.Impls;

/// <summary>
/// Static access to the current request's scoped services, for code built without injection
/// (UserService). Configure is called once by Program.cs.
/// </summary>
public static class WorkContext
{
    private static IHttpContextAccessor _httpContextAccessor = new HttpContextAccessor();

    public static void Configure(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    private static IServiceProvider Services => _httpContextAccessor.HttpContext?.RequestServices
        ?? throw new InvalidOperationException("WorkContext is only available while a request is served.");

    /// <summary>
    /// The request's unit of work: one context for all its repositories.
    /// </summary>
    public static UnitOfWork UnitOfWork => Services.GetRequiredService<UnitOfWork>();

    public static AccountUtil AccountUtil => Services.GetRequiredService<AccountUtil>();

    public static IConfiguration Configuration => Services.GetRequiredService<IConfiguration>();
}
