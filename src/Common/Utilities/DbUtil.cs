using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Common.Utilities
{
    public static class DbUtil
    {
        /// <summary>
        /// One page of the query: page starts at 1 (0 or less is the first page); a size of 0 or
        /// less answers every row. The total count is taken over the whole query.
        /// </summary>
        public static async Task<PaginationResult<T>> QueryPagination<T>(IQueryable<T> query, int page, int size)
        {
            page = Math.Max(page, 1);
            var totalCount = await query.CountAsync();
            if (size > 0)
            {
                query = query.Skip((page - 1) * size).Take(size);
            }
            var items = await query.ToListAsync();

            return new PaginationResult<T>(items, totalCount, size) { CurrentPage = page };
        }
    }
}
