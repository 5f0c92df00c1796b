using Brimedor.Exceptions;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class DocumentRepository : RepositoryBase<Document>
    {
        public DocumentRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// The document with this id, untracked; NoResultException when there is none.
        /// </summary>
        public async Task<Document> GetById(long id)
        {
            return await ReadonlyDbset.FirstOrDefaultAsync(d => d.Id == id)
                ?? throw new NoResultException($"Le document [{id}] n'a pas été trouvé.");
        }
    }
}
