using System;
using System.Collections.Generic;
using System.Linq;
using Com.Brimedor.Entities;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Entities;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// Every property here creates a new repository on each read. Two reads of the same property
    /// never share an instance, so changes staged through one are not visible to the other.
    /// </summary>
    public class UnitOfWork
    {
        public ScheduledMailRepository ScheduledMailRepository { get { return new ScheduledMailRepository(); } }
        public UserRepository UserRepository { get { return new UserRepository(); } }
        public ArticleRepository ArticleRepository { get { return new ArticleRepository(); } }
        public DocumentRepository DocumentRepository { get { return new DocumentRepository(); } }
        public ContributorRepository ContributorRepository { get { return new ContributorRepository(); } }
        public CommentRepository CommentRepository { get { return new CommentRepository(); } }
        public FollowerRepository FollowerRepository { get { return new FollowerRepository(); } }
        public SupporterRepository SupporterRepository { get { return new SupporterRepository(); } }
        public ThemeRepository ThemeRepository { get { return new ThemeRepository(); } }
        public NotificationRepository NotificationRepository { get { return new NotificationRepository(); } }
        public AnnotationRepository AnnotationRepository { get { return new AnnotationRepository(); } }
        public AnnotationItemRepository AnnotationItemRepository { get { return new AnnotationItemRepository(); } }
        public SignalementRepository SignalementRepository { get { return new SignalementRepository(); } }
        public LikeCommentaireRepository LikeCommentaireRepository { get { return new LikeCommentaireRepository(); } }
        public LikeAnnotationItemRepository LikeAnnotationItemRepository { get { return new LikeAnnotationItemRepository(); } }
        public VoteRepository VoteRepository { get { return new VoteRepository(); } }
        public ResourceRepository ResourceRepository { get { return new ResourceRepository(); } }
        public PasswordResetTokenRepository PasswordResetTokenRepository { get { return new PasswordResetTokenRepository(); } }

        /**
        * Load a specific property in an entity
        */
        public void Load<T, TProperty>(T entity, Expression<Func<T, TProperty>> property)
            where T : class
            where TProperty : class
        {
            // A new context is created here, so the entity is attached to a context that is never
            // disposed and has no link to the repositories' contexts.
            BrimedorContext context = new();
            context.Entry(entity).Reference(property).Load();
        }

        /*
         * Complete and close the transaction
         */
        public void Complete()
        {
            try
            {
                // This fresh context tracks nothing, so SaveChanges only saves what was staged in
                // this same context. Changes staged in the repositories' own contexts are not part
                // of it.
                BrimedorContext context = new();
                context.SaveChanges();
                context.Dispose();
            }
            catch (Exception e)
            {
                // Rethrowing this way resets the stack trace to this line.
                throw e;
            }
        }

        /*
          * Dispose the context
          */
        public void Dispose()
        {
            try
            {
                BrimedorContext context = new();
                context.Dispose();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /*
         * Reject the changes and close the connection
         */
        public Task Rollback()
        {
            try
            {
                BrimedorContext context = new();
                // A new context starts with an empty change tracker, so this list is empty at the
                // time it is read.
                List<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry> changedEntries = context.ChangeTracker.Entries().ToList();

                foreach (Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry in changedEntries)
                {
                    switch (entry.State)
                    {
                        case Microsoft.EntityFrameworkCore.EntityState.Modified:
                        case Microsoft.EntityFrameworkCore.EntityState.Deleted:
                            // Setting an entry to Unchanged stops both pending updates and pending
                            // deletes from being sent to the database.
                            entry.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                            break;
                        case Microsoft.EntityFrameworkCore.EntityState.Added:
                            // Added entries are detached because there is no database row for them
                            // to revert to.
                            entry.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return Task.CompletedTask;
        }
    }
}
