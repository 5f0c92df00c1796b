namespace Com.Brimedor.Models.Response
{
    /// <summary>
    /// RowCount is the number of rows on this page, TotalRowCount is the count across all pages.
    /// </summary>
    public class PaginationResult<T>
    {
        public IEnumerable<T> Rows { get; set; }
        public int CurrentPage { get; set; }
        public int PageCount { get; set; }
        public int PageSize { get; set; }
        public int RowCount { get; set; }
        public int TotalRowCount { get; set; }
    }
}
