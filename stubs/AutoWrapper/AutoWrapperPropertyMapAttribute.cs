// Stand-in for AutoWrapper.Core's AutoWrapperPropertyMap attribute (AutoWrapper.Core is not served here).
namespace AutoWrapper
{
    /// <summary>
    /// Put on a property of the response type given to UseApiResponseAndExceptionWrapper&lt;T&gt;:
    /// the envelope field named here (Result, IsError, Message, StatusCode, ResponseException,
    /// ExceptionMessage, Details) is written under that property's name instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AutoWrapperPropertyMapAttribute : Attribute
    {
        public AutoWrapperPropertyMapAttribute(string name)
        {
            Name = name;
        }

        /// <summary>The envelope field this property renames.</summary>
        public string Name { get; }
    }
}
