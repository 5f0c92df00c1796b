/*
 * Reads and adds Resource rows through the shared BrimedorContext. Read failures are wrapped in a
 * RepositoryException that carries the method's name.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq;
using Brimedor.Exceptions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.Brimedor.Models.Utilities;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{
    public class ResourceRepository : RepositoryBase<Resource>
    {
        public ResourceRepository(BrimedorContext context) : base(context)
        {
        }

        /*
         * Returns all resources from the database.
         */
        public async Task<IEnumerable<Resource>> GetAllResource()
        {
            try
            {
                // Loads every row in one query, with no filter or paging. An empty table gives an
                // empty list.
                return await _entities.ToListAsync();
            }
            catch (System.Exception ex)
            {
                // Passes the method name and the caught exception to RepositoryException.
                throw new RepositoryException(nameof(GetAllResource), ex);
            }

        }

        /*
         * Returns all resources from the database.
         */
        public Task<IEnumerable<Resource>> GetAllAsync() => GetAllResource();

        /*
         * Stores a resource and saves it.
         */
        public async Task<Resource> AddAsync(Resource resource)
        {
            await InsertAsync(resource);
            // Saves right away instead of waiting for UnitOfWork.Complete, so this also commits
            // any other changes pending in the same context.
            await _context.SaveChangesAsync();
            // Returns the instance that was passed in, so values the save fills in, such as
            // generated keys, are visible to the caller.
            return resource;
        }
    }
}
