/*
 * Looks up AnnotationItem rows by numeric key through the base class's read-only set, raising an
 * internal exception instead of returning null when no row matches.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories;

public class AnnotationItemRepository : RepositoryBase<AnnotationItem>
{
    public AnnotationItemRepository(BrimedorContext context) : base(context)
    {
    }

    public async Task<AnnotationItem> GetById(long id)
    {
        var entity = await ReadonlyDbset.FirstOrDefaultAsync(c => c.Id == id);
        if (entity is null)
        {
            throw new BrimedorInternalException(default, $"User not found with id: {id}");
        }

        return entity;
    }
}
