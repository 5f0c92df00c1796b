namespace Com.Brimedor.Models.Response
{
    /// <summary>
    /// Requested page (from 1), page size and sort order of a paged list.
    /// </summary>
    public class PaginationInfo
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }

        /// <summary>
        /// Property names to order by, in turn; a leading '-' orders descending.
        /// </summary>
        public List<string> Sorters { get; set; }
    }
}
