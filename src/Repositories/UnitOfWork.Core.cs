using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// The unit's one context and its repositories, created once per unit over that context.
    /// </summary>
    public partial class UnitOfWork
    {
        private readonly BrimedorContext _context;

        private ScheduledMailRepository _scheduledMailRepository;
        private UserRepository _userRepository;
        private ArticleRepository _articleRepository;
        private DocumentRepository _documentRepository;
        private ContributorRepository _contributorRepository;
        private CommentRepository _commentRepository;
        private FollowerRepository _followerRepository;
        private SupporterRepository _supporterRepository;
        private ThemeRepository _themeRepository;
        private NotificationRepository _notificationRepository;
        private AnnotationRepository _annotationRepository;
        private AnnotationItemRepository _annotationItemRepository;
        private SignalementRepository _signalementRepository;
        private LikeCommentaireRepository _likeCommentaireRepository;
        private LikeAnnotationItemRepository _likeAnnotationItemRepository;
        private VoteRepository _voteRepository;
        private ResourceRepository _resourceRepository;
        private PasswordResetTokenRepository _passwordResetTokenRepository;

        public UnitOfWork(BrimedorContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The queued mails; the same repository as ScheduledMailRepository.
        /// </summary>
        public ScheduledMailRepository EmailRepository => ScheduledMailRepository;

        public Task<int> SaveChangesAsync() => _context.SaveChangesAsync();

        /// <summary>
        /// Saves what was staged; true when at least one row was written.
        /// </summary>
        public async Task<bool> DoneAsync() => await SaveChangesAsync() > 0;
    }
}
