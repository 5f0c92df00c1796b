using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;


namespace Com.Brimedor.Repositories
{
    public class NotificationRepository : RepositoryBase<Notification>
    {
       
        public async Task<PaginationResult<Notification>> GetAllAsync(UserIdentity user, ListNotificationRequest request)
        {
            // Only notifications addressed to the calling user are listed, newest first.
            var query = _context.Notifications
                .Where(e => e.DestinatorId == user.Id)
                .OrderByDescending(c => c.CreatedDate)
                .Where(e=>e.IsDeleted != true)
                .Skip(request.Skip)
                .Take(request.Take);

            var list = await query.ToListAsync();
            var count = query.Count();
            return new PaginationResult<Notification>(list, count, request.PerPage);
        }


        public async Task<Notification> GetByIdAsync(long id)
        {
            return await _context.Notifications.Where(c => c.Id == id).FirstOrDefaultAsync();
        }

        

       
    }
}
