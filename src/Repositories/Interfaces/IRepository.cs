using System.Linq.Expressions;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore.Query;

namespace Com.Brimedor.Repositories.Interfaces
{
    /// <summary>
    /// Generic access to one entity set. Add, Update and Remove only stage changes; they reach the
    /// database at the unit of work's SaveChangesAsync (AddSync saves at once).
    /// </summary>
    public interface IRepository<T> where T : class
    {
        T Add(T entity);
        /// <summary>Adds the entity and saves the context at once.</summary>
        Task<T> AddSync(T entity);
        bool Update(T entity);
        void Remove(T entity);

        Task<T> GetAsync(long id, bool tracking = true);
        Task<T> GetAsync(Expression<Func<T, bool>> predicate, bool tracking = true);
        T Get(Expression<Func<T, bool>> predicate);
        IQueryable<T> GetAll(Expression<Func<T, bool>> predicate);
        Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate);

        /// <summary>The rows matching the predicate (all when null), with the include applied;
        /// n is the most rows answered, 0 for all.</summary>
        Task<IEnumerable<T>> GetAllAsync(Expression<Func<T, bool>> predicate = null,
            Func<IQueryable<T>, IIncludableQueryable<T, object>> include = null, bool tracking = true, int n = 0);
        /// <summary>The rows matching the predicate (all when null), page by page: page starts at 1,
        /// perPage 0 answers every row.</summary>
        Task<IEnumerable<T>> GetAllAsync(Expression<Func<T, bool>> predicate, bool tracking, int page, int perPage);

        Task<T> GetByIncludes(Expression<Func<T, bool>> predicate,
            params Func<IQueryable<T>, IIncludableQueryable<T, object>>[] includes);
        Task<T> GetByIncludesAsync(Expression<Func<T, bool>> predicate,
            Func<IQueryable<T>, IIncludableQueryable<T, object>> include, bool tracking);
        Task<PaginationResult<T>> GetByIncludeWithPaginationAsync(Expression<Func<T, bool>> predicate,
            Func<IQueryable<T>, IIncludableQueryable<T, object>> include, bool isDesc, int page, int perPage);
    }
}
