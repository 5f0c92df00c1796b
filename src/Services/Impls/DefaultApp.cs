namespace Com.Brimedor.Services.Impls;

/// <summary>
/// The application's own services, as reached by UserService.
/// </summary>
public static class DefaultApp
{
    public static InternalApi InternalApi { get; } = new();
}

/// <summary>
/// Gives the account helper of the current request.
/// </summary>
public class InternalApi
{
    public AccountUtil AccountUtil => WorkContext.AccountUtil;
}
