/*
 * Reads comments: the live comments of an article, newest first, and a single comment by id.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class CommentRepository : RepositoryBase<Comment>
    {
        public CommentRepository(BrimedorContext context) : base(context)
        {
        }


        public async Task<IEnumerable<Comment>> GetAllOfArticle(long id)
        {
            // The id is matched against ArticleId; deleted comments are left out and the newest
            // come first.
            return await _context.Comments.Where(e=>e.ArticleId == id && !e.IsDeleted).OrderByDescending(e => e.CreatedAt).ToListAsync();
        }

        public async Task<Comment> GetById(long id)
        {
            // Null when no comment has this id; deleted comments are returned too, since IsDeleted
            // is not checked.
            return await _context.Comments.Where(c => c.Id == id).FirstOrDefaultAsync();
        }
    }
}
