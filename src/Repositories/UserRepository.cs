using Microsoft.EntityFrameworkCore;
using System.Linq;
using Brimedor.Exceptions;
using System.Threading.Tasks;
using Com.Brimedor.Exceptions;
using Com.Brimedor.Models.DataContracts;
using Com.Brimedor.Models.Utilities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Domains.Entities;
using System;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// Repository for users, with paged search and lookup by WalletID.
    /// </summary>
    public class UserRepository : RepositoryBase<User>
    {
        /**
         * Get a list of users by filtering and pagination
         */
        public async Task<PaginationResult<User>> GetAllAsync(ListUserRequest request)
        {
            try
            {
                IQueryable<User> users = _entities.AsNoTracking();
                if (!string.IsNullOrEmpty(request.Name))
                {
                    // Matches either the name or the first name with a SQL LIKE. Case sensitivity
                    // depends on the column collation, and a null or empty Name applies no filter.
                    users = users.Where(w => w.Name.Contains(request.Name) || w.FirstName.Contains(request.Name));
                }
                var result = new PaginationResult<User>();
                // The page metadata is filled in before ApplyPagination runs, which receives the
                // result object as well as the request.
                result.Pagination.CurrentPage = request.Page;
                result.Pagination.PageSize = request.Limit;
                result.Pagination.Sorters = request.sorters;
                result.Data = await users.ApplyPagination(request, result).ToListAsync();
                return result;

            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAllAsync), ex);
            }
        }

        /**
         * Get a user by its public address
         */
        public async Task<User> GetUserByAddress(string address)
        {
            try
            {
                // Returns null when no user has this WalletID. The returned user is untracked.
                return await _entities.AsNoTracking().FirstOrDefaultAsync(e => e.WalletID == address);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetUserByAddress), ex);
            }
        }
    }
}
