/*
 * Reads annotations from the shared context: one page of an article's annotations with their total
 * count, the subset of given slugs that exist, and single lookups by id, by slug or by text that
 * yield null on no match.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models;
using Com.Brimedor.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Com.Brimedor.Repositories
{
    public class AnnotationRepository : RepositoryBase<Annotation>
    {
        public AnnotationRepository(BrimedorContext context) : base(context)
        {
        }

        public async Task<PaginationResult<Annotation>> GetAllAsync(long ArticleId, ListAnnotationRequest request)
        {
            // Newest first, so page 1 holds the latest annotations of the article.
            var query = _context.Annotations
                .Where(a => a.ArticleId == ArticleId)
                .OrderByDescending(a => a.CreatedAt)
                ;

            var list = await query.Skip(request.Skip).Take(request.Take).ToListAsync();
            // Count runs on the unpaged query, so it is the total number of the article's
            // annotations, not the page size.
            var count = query.Count();
            return new PaginationResult<Annotation>(list, count, request.PerPage);
        }

        public async Task<List<string>> GetHighlightedId(IEnumerable<string> ids)
        {
           // One slug per matching row, so a slug shared by several annotations appears more than
           // once; an empty ids list gives an empty result.
           return await _context.Annotations.Where(a => ids.Contains(a.Slug)).Select(a=>a.Slug).ToListAsync();
        }

        public async Task<Annotation> GetById(long id)
        {
            return await _context.Annotations.Where(a => a.Id == id).FirstOrDefaultAsync();
        }

            public async Task<Annotation> GetBySlug(long articleId, string slug)
        {
            return await _context.Annotations.Where(a => a.ArticleId == articleId && a.Slug == slug).FirstOrDefaultAsync();
        }
        public async Task<Annotation> GetByText(long articleId, string text)
        {
            // The text is compared with both AnnotationText and Slug, and with no ordering the
            // pick among several matches is not fixed.
            return await _context.Annotations.Where(e => e.ArticleId == articleId && (e.AnnotationText == text || e.Slug == text)).FirstOrDefaultAsync();
        }


    }
}
