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
    }
}
