using System.Linq.Expressions;
using System.Reflection;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Models.Utilities
{
    /// <summary>
    /// Sorts and pages a query after the page metadata held in a PaginationResult.
    /// </summary>
    public static class QueryablePaginationExtensions
    {
        /// <summary>
        /// Orders query by result.Pagination.Sorters, fills result's counts and page metadata from
        /// result.Pagination (pages from 1), and returns the requested page. The whole result is
        /// one page when request.Pagination is false or no page size is set.
        /// </summary>
        public static IQueryable<T> ApplyPagination<T>(this IQueryable<T> query, PaginationRequest request, PaginationResult<T> result)
        {
            var info = result.Pagination ?? new PaginationInfo();
            query = query.OrderBySorters(info.Sorters);

            result.TotalRowCount = query.Count();
            result.CurrentPage = Math.Max(info.CurrentPage, 1);
            if (request.Pagination == false || info.PageSize <= 0)
            {
                result.PageSize = result.TotalRowCount;
                result.PageCount = result.TotalRowCount > 0 ? 1 : 0;
                result.Skip = 0;
                result.RowCount = result.TotalRowCount;
                return query;
            }

            result.PageSize = info.PageSize;
            result.PageCount = (result.TotalRowCount + info.PageSize - 1) / info.PageSize;
            result.Skip = (result.CurrentPage - 1) * info.PageSize;
            result.RowCount = Math.Clamp(result.TotalRowCount - result.Skip, 0, info.PageSize);
            return query.Skip(result.Skip).Take(info.PageSize);
        }

        /// <summary>
        /// Orders by each named property of T in turn (names match case-insensitively; names that
        /// are no property of T are passed over).
        /// </summary>
        private static IQueryable<T> OrderBySorters<T>(this IQueryable<T> query, List<string> sorters)
        {
            var first = true;
            foreach (var sorter in sorters ?? new List<string>())
            {
                if (string.IsNullOrWhiteSpace(sorter))
                    continue;
                var descending = sorter.StartsWith('-');
                var name = sorter.TrimStart('-').Trim();
                var property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property is null)
                    continue;

                var parameter = Expression.Parameter(typeof(T), "x");
                var keySelector = Expression.Lambda(Expression.Property(parameter, property), parameter);
                var method = (first ? "OrderBy" : "ThenBy") + (descending ? "Descending" : "");
                query = query.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), method,
                    new[] { typeof(T), property.PropertyType }, query.Expression, Expression.Quote(keySelector)));
                first = false;
            }
            return query;
        }
    }
}
