/*
 * Reads and writes a user's notifications: a page of the user's non-deleted ones, newest first
 * with the total and a current page, a lookup by id or predicate, and inserts and updates that
 * each save the context at once.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;


namespace Com.Brimedor.Repositories
{
    public class NotificationRepository : RepositoryBase<Notification>
    {
        public NotificationRepository(BrimedorContext context) : base(context)
        {
        }

       
        public async Task<PaginationResult<Notification>> GetAllAsync(UserIdentity user, ListNotificationRequest request)
        {
            var query = _context.Notifications
                .Where(e => e.UserId == user.Id)
                .OrderByDescending(c => c.CreatedAt)
                .Where(e=>e.IsDeleted != true);

            var list = await query.Skip(request.Skip).Take(request.Take).ToListAsync();
            var count = query.Count();
            // A Page of 0 or below is reported as page 1, for example Page 0 gives CurrentPage 1.
            return new PaginationResult<Notification>(list, count, request.PerPage) { CurrentPage = Math.Max(request.Page, 1) };
        }


        public async Task<Notification> GetByIdAsync(long id)
        {
            // Returns deleted notifications too and any user's, since neither IsDeleted nor UserId
            // is checked.
            return await _context.Notifications.Where(c => c.Id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Stores the notification and saves it.
        /// </summary>
        public async Task<Notification> AddAsync(Notification notification)
        {
            // InsertAsync only stages the entity; the save right after writes it.
            await InsertAsync(notification);
            await _context.SaveChangesAsync();
            return notification;
        }

        /// <summary>
        /// Stores the notifications and saves them.
        /// </summary>
        public async Task<IEnumerable<Notification>> AddRangeAsync(IEnumerable<Notification> notifications)
        {
            // The sequence is read once into a list so that inserting and returning use the same
            // instances rather than enumerating it twice.
            var list = notifications.ToList();
            await InsertRangeAsync(list);
            await _context.SaveChangesAsync();
            return list;
        }

        /// <summary>
        /// The first notification matching the predicate, tracked; null when there is none.
        /// </summary>
        public async Task<Notification> FindFirst(Expression<Func<Notification, bool>> predicate)
        {
            // Uses the base class's entity set directly, so any predicate the provider can
            // translate works.
            return await _entities.FirstOrDefaultAsync(predicate);
        }

        /// <summary>
        /// Saves the changes made to the notification.
        /// </summary>
        public async Task UpdateAsync(Notification notification)
        {
            // Update marks the entity as modified, and the save then writes the change.
            Update(notification);
            await _context.SaveChangesAsync();
        }

        

       
    }
}
