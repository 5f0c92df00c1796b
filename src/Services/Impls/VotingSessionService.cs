using Com.Brimedor.Domains.Dtos.Common;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Requests;
using Com.Brimedor.Repositories.Interfaces;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Utilities.Common;

namespace Com.Brimedor.Services.Impls
{
    /// <summary>
    /// The voting sessions of the articles. A session is active while it is valid, not yet
    /// counted (VotingResult null) and not ended: the one to come counts as active, so that the
    /// articles voted on before it starts join it instead of opening another one.
    /// </summary>
    public class VotingSessionService : IVotingSessionService
    {
        private readonly IRepository<VotingSession> _votingSessionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public VotingSessionService(IRepository<VotingSession> votingSessionRepository, IUnitOfWork unitOfWork)
        {
            _votingSessionRepository = votingSessionRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<VotingSessionDto> ActiveSession(UserIdentity user, bool throwIfNone)
        {
            var now = DateTime.Now;
            var session = (await _votingSessionRepository.GetAllAsync(
                    x => x.IsValid && x.VotingResult == null && x.EndDate > now, null, false, 0))
                .OrderBy(x => x.StartDate)
                .FirstOrDefault();

            if (session is null && throwIfNone)
                throw new ApplicationEx("Aucune session de vote n'est ouverte.");
            return ToDto(session);
        }

        public async Task<VotingSessionDto> CreateProjectVotingSession(VotingSessionRequest request)
        {
            var session = _votingSessionRepository.Add(new VotingSession
            {
                Duration = request.Duration,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                IsValid = true
            });
            await _unitOfWork.SaveChangesAsync();
            return ToDto(session);
        }

        private static VotingSessionDto ToDto(VotingSession session) => session is null ? null : new VotingSessionDto
        {
            Id = session.Id
        };
    }
}
