using AutoMapper;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Common.Extensions
{
    public static class PaginationExtensions
    {
        /// <summary>
        /// The same page (paging members kept) with its items mapped by AutoMapper.
        /// </summary>
        public static PaginationResult<TD> TransferTo<TS, TD>(this PaginationResult<TS> source, IMapper mapper)
            => source is null ? null : new PaginationResult<TD>(source, new Func<TS, TD>(item => mapper.Map<TD>(item)));
    }
}
