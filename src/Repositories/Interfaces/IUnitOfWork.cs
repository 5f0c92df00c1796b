namespace Com.Brimedor.Repositories.Interfaces
{
    /// <summary>
    /// Saves what the repositories of the same request staged.
    /// </summary>
    public interface IUnitOfWork
    {
        Task<int> SaveChangesAsync();
    }
}
