/*
 * Reads Signalement rows by comment or by id, and loads a signalement's TypeSignalement reference
 * on demand. Each method wraps any failure in a RepositoryException named after itself.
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
    public class SignalementRepository : RepositoryBase<Signalement>
    {
        public SignalementRepository(BrimedorContext context) : base(context)
        {
        }

        /**
         * get all signalement for a comment
         */
        public async Task<IEnumerable<Signalement>> GetAllOfComment(long id)
        {
            try
            {
                // Queries _context.Signalements rather than _entities. A comment with no
                // signalements gives an empty list.
                return await _context.Signalements
                                                        .Where(e => e.CommentId == id)
                                                        .ToListAsync();
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAllOfComment), ex);
            }
        }

        /**
            * Charge les données complementaires d'un signalement
            */
        public void LoadData(Signalement signalement)
        {
            try
            {
                // Runs synchronously and fills TypeSignalement on the object passed in, rather
                // than returning a new one.
                _context.Entry(signalement)
                        .Reference(s => s.TypeSignalement)
                        .Load();
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(LoadData), ex);
            }
        }

        /**
         * get a signalement by its id
         */
        public async Task<Signalement> GetById(long id)
        {
            try
            {
                // Returns null, not an exception, when no row has this id.
                return await _entities.FirstOrDefaultAsync(e => e.Id == id);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetById), ex);
            }
        }

    }
}
