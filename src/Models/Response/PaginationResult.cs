using System.Collections;

namespace Com.Brimedor.Models.Response
{
    /// <summary>
    /// RowCount is the number of rows on this page, TotalRowCount is the count across all pages.
    /// </summary>
    public class PaginationResult<T> : IPaginationResult
    {
        public IEnumerable<T> Rows { get; set; }
        public int CurrentPage { get; set; }
        public int PageCount { get; set; }
        public int PageSize { get; set; }
        public int RowCount { get; set; }
        public int TotalRowCount { get; set; }

        /// <summary>
        /// Rows skipped before this page.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Requested page, size and sort order, filled before ApplyPagination runs.
        /// </summary>
        public PaginationInfo Pagination { get; set; } = new();

        IEnumerable IPaginationResult.Rows => Rows;

        public PaginationResult()
        {
        }

        /// <summary>
        /// One page of items out of count rows in all.
        /// </summary>
        public PaginationResult(IEnumerable<T> items, int count)
        {
            Rows = items;
            RowCount = items?.Count() ?? 0;
            TotalRowCount = count;
        }

        /// <summary>
        /// One page of items out of count rows in all, perPage rows a page.
        /// </summary>
        public PaginationResult(IEnumerable<T> items, int count, int perPage) : this(items, count)
        {
            PageSize = perPage;
            PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0);
        }

        /// <summary>
        /// The same page with each row converted by map, a method from the source's row type to T.
        /// </summary>
        public PaginationResult(IPaginationResult source, Delegate map)
        {
            Rows = source.Rows?.Cast<object>().Select(row => (T)map.DynamicInvoke(row)).ToList();
            CurrentPage = source.CurrentPage;
            PageCount = source.PageCount;
            PageSize = source.PageSize;
            RowCount = source.RowCount;
            TotalRowCount = source.TotalRowCount;
            Skip = source.Skip;
            Pagination = source.Pagination;
        }
    }

    /// <summary>
    /// A page of rows of any type, as read when converting it to another row type.
    /// </summary>
    public interface IPaginationResult
    {
        IEnumerable Rows { get; }
        int CurrentPage { get; }
        int PageCount { get; }
        int PageSize { get; }
        int RowCount { get; }
        int TotalRowCount { get; }
        int Skip { get; }
        PaginationInfo Pagination { get; }
    }
}
