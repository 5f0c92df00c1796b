/*
 * Queries articles: a status-filtered page oldest first with its total, lookups by id and by open
 * voting session, active articles at least seven days old, and articles whose voting end date has
 * passed without a result.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;


namespace Com.Brimedor.Repositories
{
    public class ArticleRepository : RepositoryBase<Article>
    {
        public ArticleRepository(BrimedorContext context) : base(context)
        {
        }

       
        public async Task<PaginationResult<Article>> GetAllAsync(UserIdentity user, ListArticleRequest request)
        {
            var query = _context.Articles.AsQueryable();

            // A null Status list means no filter; a non-null but empty list matches no article.
            if (request.Status != null)
            {
                // Status entries are compared with the enum member names, for example "Activer".
                query = query.Where(e=>request.Status.Contains(e.Status.ToString()));
            }
            // Ascending, so unlike the other lists here the oldest articles come first.
            query = query.OrderBy(e => e.CreatedAt);

            var list = await query.Skip(request.Skip).Take(request.Take).ToListAsync();
            // Counts every article passing the status filter, not only the page.
            var count = query.Count();
            return new PaginationResult<Article>(list, count, request.PerPage);
        }


        public async Task<Article> GetById(long id)
        {
            return await _context.Articles.Where(e => e.Id == id).FirstOrDefaultAsync();
        }

        public async Task<Article> GetArticleVote(long sessionId)
        {
            // The id is a voting session id, not an article id; the match needs a valid session
            // that has no result yet.
            return await _context.Articles.Where(a => a.IdSession == sessionId && a.VotingSession.IsValid && a.VotingSession.VotingResult == null)
                    .FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<Article>> ArticlesCreesIlYa7JoursOuPlus()
        {
            // The cutoff is fixed once from local time, for example a call at noon on the 10th
            // gives noon on the 3rd.
            DateTime sevenDaysAgo = DateTime.Now.AddDays(-7);
            // The comparison is strict, so an article created exactly at the cutoff is left out.
            return await _context.Articles.Where(a => a.CreatedAt < sevenDaysAgo && a.Status == Status.Activer).ToListAsync();
        }

        /// <summary>
        /// Picks articles whose voting session's end date is past and that still has no
        /// result.
        /// </summary>
        public async Task<IEnumerable<Article>> GetAllArticleWhichVotingDelayToRemind()
        {
            // Unlike GetArticleVote, the session's IsValid flag is not checked here.
            return await _context.Articles.Where(a => a.VotingSession.VotingResult == null && a.VotingSession.EndDate < DateTime.Now).ToListAsync();
            
        }
    }
}
