/*
 * Gathers the app's repositories behind IUnitOfWork and manages the one context they share.
 * Complete saves that context, Rollback resets what it tracks, Load fetches a reference, and
 * Dispose releases it. Callers stage work through any repositories and then call Complete once,
 * while Rollback undoes staged work without touching the database. After Dispose the context, and
 * so every repository already handed out, can no longer be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Brimedor.Entities;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Repositories.Interfaces;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// Each repository is created once per unit, on its first read, over the unit's one context,
    /// so changes staged through any of them are saved together (UnitOfWork.Core.cs).
    /// </summary>
    public partial class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// The ??= creates the repository on first read and stores it in its field, so later reads
        /// return the same instance. The properties below follow the same pattern.
        /// </summary>
        public ScheduledMailRepository ScheduledMailRepository { get { return _scheduledMailRepository ??= new ScheduledMailRepository(_context); } }
        /// <summary>
        /// Some UserRepository methods, such as CreateUserByMail, DeleteUser and UpdatePassword,
        /// save on their own. Calling them commits everything pending in the shared context before
        /// Complete is reached.
        /// </summary>
        public UserRepository UserRepository { get { return _userRepository ??= new UserRepository(_context); } }
        public ArticleRepository ArticleRepository { get { return _articleRepository ??= new ArticleRepository(_context); } }
        public DocumentRepository DocumentRepository { get { return _documentRepository ??= new DocumentRepository(_context); } }
        public ContributorRepository ContributorRepository { get { return _contributorRepository ??= new ContributorRepository(_context); } }
        public CommentRepository CommentRepository { get { return _commentRepository ??= new CommentRepository(_context); } }
        public FollowerRepository FollowerRepository { get { return _followerRepository ??= new FollowerRepository(_context); } }
        public SupporterRepository SupporterRepository { get { return _supporterRepository ??= new SupporterRepository(_context); } }
        public ThemeRepository ThemeRepository { get { return _themeRepository ??= new ThemeRepository(_context); } }
        public NotificationRepository NotificationRepository { get { return _notificationRepository ??= new NotificationRepository(_context); } }
        public AnnotationRepository AnnotationRepository { get { return _annotationRepository ??= new AnnotationRepository(_context); } }
        public AnnotationItemRepository AnnotationItemRepository { get { return _annotationItemRepository ??= new AnnotationItemRepository(_context); } }
        public SignalementRepository SignalementRepository { get { return _signalementRepository ??= new SignalementRepository(_context); } }
        public LikeCommentaireRepository LikeCommentaireRepository { get { return _likeCommentaireRepository ??= new LikeCommentaireRepository(_context); } }
        public LikeAnnotationItemRepository LikeAnnotationItemRepository { get { return _likeAnnotationItemRepository ??= new LikeAnnotationItemRepository(_context); } }
        public VoteRepository VoteRepository { get { return _voteRepository ??= new VoteRepository(_context); } }
        /// <summary>
        /// ResourceRepository.AddAsync also saves immediately, outside Complete.
        /// </summary>
        public ResourceRepository ResourceRepository { get { return _resourceRepository ??= new ResourceRepository(_context); } }
        public PasswordResetTokenRepository PasswordResetTokenRepository { get { return _passwordResetTokenRepository ??= new PasswordResetTokenRepository(_context); } }

        /**
        * Load a specific property in an entity
        */
        public void Load<T, TProperty>(T entity, Expression<Func<T, TProperty>> property)
            where T : class
            where TProperty : class
        {
            // The entity is attached to the unit's context, the one its repositories work on.
            _context.Entry(entity).Reference(property).Load();
        }

        /*
         * Complete and close the transaction
         */
        public void Complete()
        {
            try
            {
                // Saves everything the unit's repositories staged in its context.
                _context.SaveChanges();
            }
            catch (Exception e)
            {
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
                // Disposes the context that every repository of this unit uses, so it must be the
                // last call made on the unit.
                _context.Dispose();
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
                // The entries staged through the unit's repositories, in its one context.
                List<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry> changedEntries = _context.ChangeTracker.Entries().ToList();

                // Loops over the copied list because detaching an entry removes it from the
                // tracker while the loop is still running.
                foreach (Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry in changedEntries)
                {
                    // Unchanged and Detached entries match no case and are left as they are.
                    switch (entry.State)
                    {
                        // Modified and Deleted entries go back to Unchanged, so a later Complete
                        // skips them. The entity objects keep any property values already changed
                        // in memory.
                        case Microsoft.EntityFrameworkCore.EntityState.Modified:
                        case Microsoft.EntityFrameworkCore.EntityState.Deleted:
                            entry.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                            break;
                        // Added entries are detached, so they are never inserted and the context
                        // stops tracking their objects.
                        case Microsoft.EntityFrameworkCore.EntityState.Added:
                            entry.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
