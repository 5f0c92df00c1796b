using Com.Brimedor.Domains.Dtos.Common;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Requests;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IVotingSessionService
    {
        /// <summary>
        /// The voting session not yet ended (running or to come), or null when there is none;
        /// with throwIfNone a missing session answers an error instead.
        /// </summary>
        Task<VotingSessionDto> ActiveSession(UserIdentity user, bool throwIfNone);

        /// <summary>Opens a voting session for articles.</summary>
        Task<VotingSessionDto> CreateProjectVotingSession(VotingSessionRequest request);
    }
}
