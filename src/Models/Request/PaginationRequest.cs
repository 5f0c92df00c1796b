namespace Com.Brimedor.Models.Request
{
    public class PaginationRequest
    {
        /// <summary>
        /// Nullable so the request can state whether paging applies or leave it unset.
        /// </summary>
        public bool? Pagination { get; set; }
        public int PageSize { get; set; }
        public int Page { get; set; }

        /// <summary>
        /// Rows to skip: pages are numbered from 1 (0 is read as 1); nothing is skipped when
        /// Pagination is false or PageSize is not set.
        /// </summary>
        public int Skip => Pagination == false || PageSize <= 0 ? 0 : (Math.Max(Page, 1) - 1) * PageSize;

        /// <summary>
        /// Rows to take: PageSize, or all when Pagination is false or PageSize is not set.
        /// </summary>
        public int Take => Pagination == false || PageSize <= 0 ? int.MaxValue : PageSize;

        public int PerPage => PageSize;
    }
}
