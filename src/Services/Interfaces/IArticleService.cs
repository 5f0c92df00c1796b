/*
 * Declares the article operations: creation, files, comments, follows, financing, contributions,
 * reports (signalements), likes and project votes. Most of them take the caller's UserIdentity.
 * Delete and GetAllThemes take none, and the two methods returning a bare Task take no arguments
 * and return nothing.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Article operations used by ArticlesController and ScheduleService.
    /// </summary>
    public interface IArticleService
    {
        Task<bool> Comment(UserIdentity user, long id, CommentRequest request);
        Task<ArticleDto> Create(UserIdentity user, CreateArticleRequest request);
        Task<bool> Upload(UserIdentity user, long id, UploadFilesRequest request);
        Task<bool> UploadBypart(UserIdentity user, long id, UploadArticleFilesByPartRequest request);
        Task<bool> ConcatFile(UserIdentity user, long id, ConcatFileRequest request);
        Task<bool> Delete(long id);
        Task<bool> ToggleFollow(UserIdentity user, long id);
        /// <summary>
        /// The return type is nullable, so callers have to handle a null article.
        /// </summary>
        Task<ArticleDto?> Get(UserIdentity user, long id);
        /// <summary>
        /// The user is nullable here and in GetAllComment, so both accept a null caller.
        /// </summary>
        Task<PaginationResult<ArticleLightDto>> GetAll(UserIdentity? user, ListArticleRequest request);
        Task<IEnumerable<CommentDto>> GetAllComment(UserIdentity? userIdentity, long id);
        Task<bool> Update(UserIdentity user, long id, UpdateArticleRequest request);
        Task<bool> FinanceArticle(UserIdentity user, long id, FinanceRequest request);
        Task<bool> SendRequestContribution(UserIdentity user, long articleId, ContributionRequest request);
        Task<bool> UpdateContributionStatus(UserIdentity user, long contributionId, UpdateStatusRequest request);
        Task<IEnumerable<ThemeDto>> GetAllThemes();
        Task<bool> UpdateStatus(UserIdentity user, long id, UpdateStatusRequest request);
        /// <summary>
        /// isComment defaults to true; with false, the id refers to an annotation instead of a
        /// comment.
        /// </summary>
        Task<bool> SignalCommentOrAnnotation(UserIdentity user, long id, CreateSignalementRequest request, bool isComment = true);
        /// <summary>
        /// approve defaults to true; pass false to reject the signalement.
        /// </summary>
        Task<bool> ApproveOrRejectSignalement(UserIdentity user, long idSignalement, bool approve = true);
        Task<PaginationResult<ContributorLightDto>> GetAllContribution(UserIdentity user, ListContributionRequest request);
        Task<ContributorDto> GetContribution(UserIdentity userIdentity, long id);
        /// <summary>
        /// like defaults to true; pass false to dislike.
        /// </summary>
        Task<bool> LikeOrDislikeCommentaire(UserIdentity user, long comId, bool like = true);
        /// <summary>
        /// The approval flag keeps its spelling aproved; comment goes with the vote.
        /// </summary>
        Task<bool> VoteProject(UserIdentity user, long articleId, bool aproved, string comment);
        Task UpdateProjectStatusAfter7Days();
        Task<bool> DeleteComment(UserIdentity user, long id);
        Task<bool> DeleteSignal(UserIdentity user, long idSignal);
        Task CreateVotingReminderNotification();
    }
}
