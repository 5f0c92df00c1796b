/*
 * Pages through contributors that are not marked deleted, newest first with the total count, and
 * looks one up by id.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;


namespace Com.Brimedor.Repositories
{
    public class ContributorRepository : RepositoryBase<Contributor>
    {
        public ContributorRepository(BrimedorContext context) : base(context)
        {
        }

       
        public async Task<PaginationResult<Contributor>> GetAllAsync(UserIdentity user, ListContributionRequest request)
        {
            var query = _context.Contributors
                .OrderByDescending(c => c.CreatedAt)
                .Where(e=>e.IsDeleted != true);

            var list = await query.Skip(request.Skip).Take(request.Take).ToListAsync();
            // Total of non-deleted contributors, counted apart from Skip and Take.
            var count = query.Count();
            return new PaginationResult<Contributor>(list, count, request.PerPage);
        }


        public async Task<Contributor> GetByIdAsync(long id)
        {
            // No IsDeleted check, so a soft-deleted contributor is still found; null when the id
            // is unknown.
            return await _context.Contributors.Where(c => c.Id == id).FirstOrDefaultAsync();
        }

        

       
    }
}
