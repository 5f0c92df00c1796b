// Stand-in for AutoWrapper.Core's AutoWrapIgnore attribute (AutoWrapper.Core is not served here).
namespace AutoWrapper.Filters
{
    /// <summary>
    /// Marks a controller, an action or a hub whose answers the wrapper middleware leaves untouched.
    /// MVC and SignalR put the attribute into the endpoint's metadata, where the middleware looks for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class AutoWrapIgnoreAttribute : Attribute
    {
    }
}
