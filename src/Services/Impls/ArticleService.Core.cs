/*
 * Gathers every dependency ArticleService uses: fifteen generic repositories (one per entity
 * type), the unit of work that saves them, the AutoMapper mapper, a SignalR hub context, the
 * notification, file and voting-session services, the configuration and the hosting environment.
 * The constructor only stores them, so nothing is queried or saved until a method runs.
 */
using AutoMapper;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Com.Brimedor.Repositories.Interfaces;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.SignalR;

namespace Com.Brimedor.Services.Impls
{
    /// <summary>
    /// The injected half of ArticleService: its repositories (all over the request's one context,
    /// saved by the unit of work) and services.
    /// </summary>
    public partial class ArticleService
    {
        private readonly IRepository<Article> _articleRepository;
        private readonly IRepository<ArticleTag> _articleTagRepository;
        private readonly IRepository<AnnotationItem> _annotationItemRepository;
        private readonly IRepository<Comment> _commentRepository;
        /// <summary>
        /// Holds Contributor entities, the ones the contribution requests work on.
        /// </summary>
        private readonly IRepository<Contributor> _contributionRepository;
        private readonly IRepository<Document> _documentRepository;
        private readonly IRepository<Follower> _followerRepository;
        /// <summary>
        /// Holds likes on comments (LikeCommentaire) only; likes on annotation items are a
        /// different entity.
        /// </summary>
        private readonly IRepository<LikeCommentaire> _likeRepository;
        /// <summary>
        /// ScheduledMailRepository.GetScheduledMailsToSend only picks mails that are not sent, have
        /// fewer than three attempts, and have both ScheduledSendDate and SendingDate at or before
        /// now, so a mail staged here needs those fields set before it can be sent.
        /// </summary>
        private readonly IRepository<ScheduledMail> _scheduledMailRepository;
        private readonly IRepository<Signalement> _signalementRepository;
        private readonly IRepository<Supporter> _supporterRepository;
        private readonly IRepository<Tag> _tagRepository;
        private readonly IRepository<Theme> _themeRepository;
        private readonly IRepository<User> _userRepository;
        private readonly IRepository<Vote> _voteRepository;
        /// <summary>
        /// Repositories only stage their adds and changes; they reach the database when this unit
        /// saves, so a method has to save after its last change.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMapper _mapper;
        /// <summary>
        /// Lets the service push messages to clients connected to SocketHub from outside the hub.
        /// </summary>
        private readonly IHubContext<SocketHub> _hubContext;
        private readonly INotificationService _userNotificationService;
        /// <summary>
        /// FilesService implements this interface by uploading to Cloudinary and returning the
        /// secure_url; a failed upload throws ApplicationEx.
        /// </summary>
        private readonly IFilesService _filesService;
        /// <summary>
        /// VotingSessionService.ActiveSession returns the valid, uncounted, not-ended session with
        /// the earliest StartDate; when there is none it returns null, or throws ApplicationEx if
        /// throwIfNone is set.
        /// </summary>
        private readonly IVotingSessionService _votingSessionService;
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _hostingEnvironment;

        /// <summary>
        /// Each argument is stored as given, with no check; a null one fails only where it is used.
        /// </summary>
        public ArticleService(
            IRepository<Article> articleRepository,
            IRepository<ArticleTag> articleTagRepository,
            IRepository<AnnotationItem> annotationItemRepository,
            IRepository<Comment> commentRepository,
            IRepository<Contributor> contributionRepository,
            IRepository<Document> documentRepository,
            IRepository<Follower> followerRepository,
            IRepository<LikeCommentaire> likeRepository,
            IRepository<ScheduledMail> scheduledMailRepository,
            IRepository<Signalement> signalementRepository,
            IRepository<Supporter> supporterRepository,
            IRepository<Tag> tagRepository,
            IRepository<Theme> themeRepository,
            IRepository<User> userRepository,
            IRepository<Vote> voteRepository,
            IUnitOfWork unitOfWork,
            IMapper mapper,
            IHubContext<SocketHub> hubContext,
            INotificationService userNotificationService,
            IFilesService filesService,
            IVotingSessionService votingSessionService,
            IConfiguration configuration,
            IWebHostEnvironment hostingEnvironment)
        {
            _articleRepository = articleRepository;
            _articleTagRepository = articleTagRepository;
            _annotationItemRepository = annotationItemRepository;
            _commentRepository = commentRepository;
            _contributionRepository = contributionRepository;
            _documentRepository = documentRepository;
            _followerRepository = followerRepository;
            _likeRepository = likeRepository;
            _scheduledMailRepository = scheduledMailRepository;
            _signalementRepository = signalementRepository;
            _supporterRepository = supporterRepository;
            _tagRepository = tagRepository;
            _themeRepository = themeRepository;
            _userRepository = userRepository;
            _voteRepository = voteRepository;
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _hubContext = hubContext;
            _userNotificationService = userNotificationService;
            _filesService = filesService;
            _votingSessionService = votingSessionService;
            _configuration = configuration;
            _hostingEnvironment = hostingEnvironment;
        }
    }
}
