namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Filters applied only when a condition holds.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Applies predicate when condition is true, else returns source unchanged.
        /// </summary>
        public static IEnumerable<T> WhereIf<T>(this IEnumerable<T> source, bool condition, Func<T, bool> predicate)
            => condition ? source.Where(predicate) : source;
    }
}
