/*
 * Implements the generic repository on one EF Core context. Writes stage changes in the context's
 * set for TEntity. Reads use either that set, so results are tracked, or its untracked view, so
 * results are detached. Query builds the filtered, included query shared by the list readers, and
 * OrderByKey gives paging a stable order on the first primary key column. Failures caught in the
 * try blocks are rethrown as RepositoryException, named after the member.
 */
using System.Linq.Expressions;
using Brimedor.Exceptions;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// The constructor and the IRepository members of the generic repository.
    /// </summary>
    public partial class RepositoryBase<TEntity>
    {
        /// <summary>
        /// Every repository built on the same context stages its changes in that context, so one
        /// SaveChangesAsync on it writes what all of them added or changed.
        /// </summary>
        public RepositoryBase(BrimedorContext context)
        {
            _context = context;
            _entities = context.Set<TEntity>();
        }

        /// <summary>
        /// The entity set for reads whose results are not tracked.
        /// </summary>
        protected IQueryable<TEntity> ReadonlyDbset => _entities.AsNoTracking();

        public TEntity Add(TEntity entity)
        {
            try
            {
                // This only marks the entity as Added; no row is written until the context is
                // saved.
                return _entities.Add(entity).Entity;
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(Add), ex);
            }
        }

        /// <summary>
        /// Adds the entity and saves the context at once (add and sync), answering the stored entity.
        /// No entity (null) adds nothing.
        /// </summary>
        public async Task<TEntity> AddSync(TEntity entity)
        {
            // A null entity returns at once, without touching the context or the database.
            if (entity is null) return null;
            await InsertAsync(entity);
            // This saves every pending change in the context, not only this entity, so anything
            // staged earlier on the same context is written here too.
            await _context.SaveChangesAsync();
            return entity;
        }

        public void Remove(TEntity entity) => Delete(entity);

        public async Task<TEntity> GetAsync(long id, bool tracking = true)
        {
            if (tracking)
            {
                return await GetAsync(id);
            }
            try
            {
                // This takes the name of the first primary key column. A composite key is matched
                // on that column only, and an entity type missing from the model fails here and is
                // wrapped below.
                var key = _context.Model.FindEntityType(typeof(TEntity))!.FindPrimaryKey()!.Properties[0].Name;
                // The key column is read as a long, so this overload needs a long key; the answer
                // is untracked, and null when no row matches.
                return await ReadonlyDbset.FirstOrDefaultAsync(e => EF.Property<long>(e, key) == id);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAsync), ex);
            }
        }

        public async Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> predicate, bool tracking = true)
        {
            if (!tracking)
            {
                return await FindByConditionAsync(predicate);
            }
            try
            {
                // The answer is tracked, so later changes to it are written by the next save
                // without calling Update; it is null when nothing matches.
                return await _entities.FirstOrDefaultAsync(predicate);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAsync), ex);
            }
        }

        public TEntity Get(Expression<Func<TEntity, bool>> predicate)
        {
            try
            {
                return ReadonlyDbset.FirstOrDefault(predicate);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(Get), ex);
            }
        }

        /// <summary>
        /// There is no try block here: the query is deferred, so its errors arise only when the
        /// caller enumerates it, and they are not wrapped.
        /// </summary>
        public IQueryable<TEntity> GetAll(Expression<Func<TEntity, bool>> predicate)
            => ReadonlyDbset.Where(predicate);

        public async Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate)
        {
            try
            {
                // AnyAsync loads no entities, so querying the tracked set adds nothing to the
                // context.
                return await _entities.AnyAsync(predicate);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(ExistsAsync), ex);
            }
        }

        public async Task<IEnumerable<TEntity>> GetAllAsync(Expression<Func<TEntity, bool>> predicate = null,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null, bool tracking = true, int n = 0)
        {
            try
            {
                var query = Query(predicate, tracking, include);
                // The limit is applied after ordering by key, so n = 3 over keys 5, 9, 12 and 20
                // answers 5, 9 and 12; an n of 0 or less answers every row in no set order.
                if (n > 0)
                {
                    query = OrderByKey(query, false).Take(n);
                }
                return await query.ToListAsync();
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAllAsync), ex);
            }
        }

        public async Task<IEnumerable<TEntity>> GetAllAsync(Expression<Func<TEntity, bool>> predicate, bool tracking, int page, int perPage)
        {
            try
            {
                var query = Query(predicate, tracking);
                if (perPage > 0)
                {
                    // Page numbers below 1 count as 1. With page 3 and perPage 10, the first 20
                    // rows by key are skipped and the next 10 are taken.
                    query = OrderByKey(query, false).Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage);
                }
                return await query.ToListAsync();
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAllAsync), ex);
            }
        }

        public async Task<TEntity> GetByIncludes(Expression<Func<TEntity, bool>> predicate,
            params Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>>[] includes)
        {
            try
            {
                IQueryable<TEntity> query = _entities;
                // A null array counts as empty and null entries are skipped; the includes apply in
                // turn to the tracked set.
                foreach (var include in includes ?? [])
                {
                    if (include != null)
                    {
                        query = include(query);
                    }
                }
                // AsSplitQuery loads each included collection with its own SQL query rather than
                // one joined query that repeats the parent rows.
                return await query.AsSplitQuery().FirstOrDefaultAsync(predicate);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetByIncludes), ex);
            }
        }

        public async Task<TEntity> GetByIncludesAsync(Expression<Func<TEntity, bool>> predicate,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include, bool tracking)
        {
            try
            {
                return await Query(null, tracking, include).FirstOrDefaultAsync(predicate);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetByIncludesAsync), ex);
            }
        }

        public async Task<PaginationResult<TEntity>> GetByIncludeWithPaginationAsync(Expression<Func<TEntity, bool>> predicate,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include, bool isDesc, int page, int perPage)
        {
            try
            {
                var query = Query(predicate, false, include);
                // The count is taken before ordering and paging, so total covers every matching
                // row: 45 matches with perPage 10 and page 2 give total 45 and items 11 to 20.
                var total = await query.CountAsync();
                query = OrderByKey(query, isDesc);
                // A perPage of 0 or less skips paging and answers every matching row, still
                // ordered by key.
                if (perPage > 0)
                {
                    query = query.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage);
                }
                var items = await query.ToListAsync();
                return new PaginationResult<TEntity>(items, total, perPage);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetByIncludeWithPaginationAsync), ex);
            }
        }

        /// <summary>
        /// The set filtered by the predicate (all rows when null), tracked or not, with the include
        /// applied.
        /// </summary>
        private IQueryable<TEntity> Query(Expression<Func<TEntity, bool>> predicate, bool tracking,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null)
        {
            // Tracking chooses between the set and its untracked view. The include applies before
            // the filter, and split queries are used only when there is an include.
            IQueryable<TEntity> query = tracking ? _entities : ReadonlyDbset;
            if (include != null)
            {
                query = include(query).AsSplitQuery();
            }
            return predicate is null ? query : query.Where(predicate);
        }

        /// <summary>
        /// Orders by the primary key, that is in the order the rows were created.
        /// </summary>
        private IQueryable<TEntity> OrderByKey(IQueryable<TEntity> query, bool isDesc)
        {
            // With isDesc true the largest key comes first, so page 1 holds the highest keys.
            var key = _context.Model.FindEntityType(typeof(TEntity))!.FindPrimaryKey()!.Properties[0].Name;
            return isDesc
                ? query.OrderByDescending(e => EF.Property<object>(e, key))
                : query.OrderBy(e => EF.Property<object>(e, key));
        }
    }
}
