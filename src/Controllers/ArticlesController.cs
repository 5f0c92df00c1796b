/*
 * Exposes the article HTTP API: reading, creating, updating and deleting articles, uploading their
 * JSON document whole or in numbered parts, and handling contributions, support, follows, votes,
 * status changes, comments, annotations, signalements and themes. Most actions bind route, query,
 * form or body input and add the caller's UserIdentity where the service call takes one. They then
 * await one call on the article or annotation service held by BaseController and wrap the result
 * in a 200 response. Only the part-wise upload has its own logic: it triggers concatenation when
 * the last part arrives. Routes beginning with a slash skip the controller prefix.
 */
using AutoMapper;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Models.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Domains.Dtos;
using Microsoft.AspNetCore.Http;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MimeKit;
using MimeKit.Utils;
using AuthorizeAttribute = Com.Brimedor.Infrastructure.Helpers.AuthorizeAttribute;

namespace Com.Brimedor.Controllers
{
    /// <summary>
    /// The [controller] token resolves to "Articles", so relative templates below sit under
    /// /Articles. Templates starting with "/" (contribution, Themes) are absolute and ignore this
    /// prefix. The [Authorize] used in this class is the one from the Infrastructure.Helpers
    /// namespace, selected by the using alias above, not the ASP.NET Core attribute.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class ArticlesController : BaseController
    {
        /// <summary>
        /// All four dependencies go straight to BaseController. The members used below
        /// (_articleService, _annotationService and UserIdentity) are reached through that base
        /// class. This constructor keeps no state of its own.
        /// </summary>
        public ArticlesController(ILogger<ArticlesController> logger, IArticleService articleService, IAnnotationService annotationService, IWebHostEnvironment env) : base(logger, articleService, annotationService, env)
        {
        }

        /// <summary>
        /// Get an article
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ArticleDto), 200)]
        public async Task<IActionResult> Get(long id)
        {
            // UserIdentity is passed even on this anonymous route, so the service receives
            // whatever identity the base class resolves for an unauthenticated caller.
            return Ok(await this._articleService.Get(this.UserIdentity, id));
        }

        /// <summary>
        /// Create an article
        /// </summary>
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(ArticleDto), 200)]
        public async Task<IActionResult> Create([FromBody] CreateArticleRequest request)
        {

            // The body is bound as JSON because of [FromBody]. The service's return value becomes
            // the 200 payload unchanged.
            return Ok(await this._articleService.Create(this.UserIdentity, request));
        }

        /// <summary>
        /// Upload article file: json document
        /// </summary>
        [HttpPut("upload/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Upload(long id, [FromForm] UploadArticleFilesRequest request)
        {
            // The form-bound request, which carries the uploaded file, is converted by
            // ToUploadFilesRequest into the shape the service's Upload takes.
            return Ok(await this._articleService.Upload(this.UserIdentity, id, request.ToUploadFilesRequest()));
        }

        /// <summary>
        /// Upload article file by part: json document
        /// </summary>
        [HttpPut("upload_by_part/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UploadByPart(long id, [FromForm] UploadArticleFilesByPartRequest request)
        {
            // Each call stores one numbered part. The result of this call, not of any
            // concatenation, is what the action returns.
            var res = await this._articleService.UploadBypart(this.UserIdentity, id, request);
            // Only the request whose Part equals TotalPart triggers concatenation. For example,
            // with TotalPart 3, parts 1 and 2 only store, while part 3 stores and then asks the
            // service to join 3 parts. FileInstanceDocument.Key is used as both the blob and the
            // file reference, so all parts are addressed under that one key.
            if (request.Part == request.TotalPart)
                _ = await this._articleService.ConcatFile(this.UserIdentity, id, new ConcatFileRequest()
                {
                    BlobReference = request.FileInstanceDocument.Key,
                    FileReference = request.FileInstanceDocument.Key,
                    PartCount = request.TotalPart
                });

            // The concatenation result is discarded with the discard variable. A false from
            // ConcatFile does not change this response.
            return Ok(res);
        }

        /// <summary>
        /// Concatenate the uploaded parts of an article file
        /// </summary>
        [HttpPost("concat_file/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ConcatFile(long id, [FromForm] ConcatFileRequest request)
        {
            // Lets a client trigger concatenation explicitly, with its own blob reference, file
            // reference and part count taken from form fields rather than derived from a part
            // upload.
            return Ok(await this._articleService.ConcatFile(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Update an article
        /// </summary>
        [Authorize]
        [HttpPut("{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Update(long id, [FromBody] UpdateArticleRequest request)
        {
            // The article id comes from the route and the changes from the JSON body. Both go to
            // the service together with the caller's identity.
            return Ok(await this._articleService.Update(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Get all articles
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [ProducesResponseType(typeof(PaginationResult<ArticleLightDto>), 200)]
        public async Task<IActionResult> GetAll([FromQuery] ListArticleRequest request)
        {
            // Filtering and paging values are read from the query string into ListArticleRequest.
            // The service returns a PaginationResult of the light article shape.
            return Ok(await this._articleService.GetAll(this.UserIdentity, request));
        }

        /// <summary>
        /// Delete an article
        /// </summary>
        [Authorize]
        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Delete(long id)
        {
            // Only the id reaches the service here. No caller identity is passed, unlike the other
            // write actions.
            return Ok(await this._articleService.Delete(id));
        }

        /// <summary>
        /// get contribution
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/contribution/{id}")]
        [ProducesResponseType(typeof(ContributorDto), 200)]
        public async Task<IActionResult> GetContribution(long id)
        {
            // The absolute template makes this GET /contribution/{id}, so the id is a contribution
            // id, not an article id.
            return Ok(await this._articleService.GetContribution(this.UserIdentity, id));
        }

        /// <summary>
        /// get all contribution
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/contribution")]
        [ProducesResponseType(typeof(PaginationResult<ContributorLightDto>), 200)]
        public async Task<IActionResult> GetAllContribution([FromQuery] ListContributionRequest request)
        {
            // Lists contributions at GET /contribution, paged and filtered through query-string
            // values.
            return Ok(await this._articleService.GetAllContribution(this.UserIdentity, request));
        }

        /// <summary>
        /// Contribute
        /// </summary>
        [Authorize]
        [HttpPost("{id}/contribute")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Contribute(long id, [FromBody] ContributionRequest request)
        {
            // Sends a contribution request against article id, with the details taken from the
            // JSON body.
            return Ok(await this._articleService.SendRequestContribution(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Update contribution status
        /// </summary>
        [Authorize]
        [HttpPut("/contribution/{id}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateContributionStatus(long id, [FromBody] UpdateStatusRequest request)
        {
            // The absolute route means id here identifies a contribution. This shares the
            // UpdateStatusRequest type with the article status route below.
            return Ok(await this._articleService.UpdateContributionStatus(this.UserIdentity, id, request));
        }

        /// <summary>
        /// support
        /// </summary>
        [Authorize]
        [HttpPost("{id}/support")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Support(long id, [FromBody] FinanceRequest request)
        {
            // The support endpoint maps to the service's FinanceArticle, passing the
            // FinanceRequest body unchanged.
            return Ok(await this._articleService.FinanceArticle(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Follow or unfollow an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/toggle-follow")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ToggleFollow(long id)
        {
            // A single POST both follows and unfollows. The service decides the direction from the
            // current state, so repeating the call flips it back.
            return Ok(await this._articleService.ToggleFollow(this.UserIdentity, id));
        }

        /// <summary>
        /// Vote for an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/voter")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> VoterProjet(long id, [FromBody] VoteRequest request)
        {
            // VoteRequest is unpacked here: its Aproved flag and Comment go to the service as
            // separate arguments.
            return Ok(await this._articleService.VoteProject(this.UserIdentity, id, request.Aproved, request.Comment));
        }

        /// <summary>
        /// Update the status of an article
        /// </summary>
        [Authorize]
        [HttpPut("{id}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateStatus(long id, [FromBody] UpdateStatusRequest request)
        {
            // Changes the article's own status. The same request type is used by the contribution
            // status route above.
            return Ok(await this._articleService.UpdateStatus(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Comment an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/comment")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Comment(long id, [FromBody] CommentRequest request)
        {
            // Adds a comment under article id using the JSON body's content.
            return Ok(await this._articleService.Comment(this.UserIdentity, id, request));
        }

        /// <summary>
        /// Get All Comment
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{id}/comment")]
        [ProducesResponseType(typeof(List<CommentDto>), 200)]
        public async Task<IActionResult> GetAllComment(long id)
        {
            // Anonymous read of an article's comments, returned as a plain list rather than a
            // paginated result.
            return Ok(await this._articleService.GetAllComment(this.UserIdentity, id));
        }

        /// <summary>
        /// Like or dislike a comment
        /// </summary>
        [Authorize]
        [HttpPost("{id}/like-dislike-comment")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> LikeOrDislikeComment(long id, [FromBody] LikerRequest request)
        {
            // The route id and the body's IsLike flag are passed through unchanged. True and false
            // select like or dislike in the service.
            return Ok(await this._articleService.LikeOrDislikeCommentaire(this.UserIdentity, id, request.IsLike));
        }

        /// <summary>
        /// Delete a comment
        /// </summary>
        [Authorize]
        [HttpDelete("{id}/comment/{idComment}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteComment(long idComment)
        {
            // Only idComment is bound as a parameter, so the {id} segment of the template does not
            // reach the service.
            return Ok(await this._articleService.DeleteComment(this.UserIdentity, idComment));
        }

        #region Annotation
        /// <summary>
        /// Get an annotation by id
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{articleId}/annotation/{annotationId}")]
        [ProducesResponseType(typeof(AnnotationDto), 200)]
        public async Task<IActionResult> GetAnnotation(long articleId, long annotationId)
        {
            // The lookup uses annotationId alone. The articleId in the route is bound but not
            // passed on.
            return Ok(await _annotationService.GetById(UserIdentity, annotationId));
        }

        /// <summary>
        /// Get an annotation by key
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{articleId}/annotation")]
        [ProducesResponseType(typeof(AnnotationDto), 200)]
        public async Task<IActionResult> GetAnnotationBy(long articleId, [FromQuery] string? slug, [FromQuery] string? text)
        {
            // The slug takes precedence: any non-null slug, even an empty one, selects GetBySlug.
            // For example, ?slug=a&text=b searches by slug. When slug is absent, text is used, and
            // it is passed as null if it is also absent.
            return Ok(slug != null ? await _annotationService.GetBySlug(UserIdentity, articleId, slug) : await _annotationService.GetByText(UserIdentity, articleId, text));
        }

        /// <summary>
        /// Get all annotations of an article
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{articleId}/annotation/all")]
        [ProducesResponseType(typeof(PaginationResult<AnnotationDto>), 200)]
        public async Task<IActionResult> GetAllAnnotations(long articleId, [FromQuery] ListAnnotationRequest request)
        {
            // The literal "all" segment keeps this route separate from the {annotationId} route
            // above. Paging comes from the query string.
            return Ok(await _annotationService.GetAll(UserIdentity, articleId, request));
        }

        /// <summary>
        /// Create an annotation
        /// </summary>
        [Authorize]
        [HttpPost("{articleId}/annotation")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> CreateAnnotation(long articleId, [FromBody] CreateAnnotationRequest request)
        {
            // Calls CreateOrAddItem, so posting for an article may either create an annotation or
            // add an item to an existing one. The choice is made by the service.
            return Ok(await this._annotationService.CreateOrAddItem(UserIdentity, articleId, request));
        }

        /// <summary>
        /// Update an annotation
        /// </summary>
        [Authorize]
        [HttpPut("{articleId}/annotation/{annotationItemId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemRequest request)
        {
            // Works on an annotation item, not an annotation. Only annotationItemId is bound; the
            // articleId segment is not passed on.
            return Ok(await _annotationService.UpdateItem(UserIdentity, annotationItemId, request));
        }

        /// <summary>
        /// Update the status of an annotation
        /// </summary>
        [Authorize]
        [HttpPut("{articleId}/annotation/{annotationItemId}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateStatusAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemStatusRequest request)
        {
            // Status changes use their own request type, UpdateAnnotationItemStatusRequest,
            // separate from content updates.
            return Ok(await _annotationService.UpdateItemStatus(UserIdentity, annotationItemId, request));
        }

        /// <summary>
        /// Delete an annotation
        /// </summary>
        [Authorize]
        [HttpDelete("{articleId}/annotation/{annotationId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteAnnotation(long annotationId)
        {
            // Deletes a whole annotation by annotationId. Items are removed through the item route
            // below.
            return Ok(await _annotationService.Delete(UserIdentity, annotationId));
        }

        /// <summary>
        /// Delete an annotation item
        /// </summary>
        [Authorize]
        [HttpDelete("{articleId}/annotation/item/{annotationItemId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteAnnotationItem(long annotationItemId)
        {
            // The literal "item" segment distinguishes this route from whole-annotation deletion.
            return Ok(await _annotationService.DeleteItem(UserIdentity, annotationItemId));
        }

        /// <summary>
        /// Like or Dislike an annotationitem
        /// </summary>
        [Authorize]
        [HttpPost("{id}/like-dislike-annotationitem")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> LikeOrDislikeAnnotationItem(long id, [FromBody] LikerRequest request)
        {
            // Same pattern as comment liking, but handled by the annotation service for an
            // annotation item.
            return Ok(await _annotationService.LikeOrDislikeAnnotationItem(UserIdentity, id, request.IsLike));
        }

        /// <summary>
        /// Signal an annotation
        /// </summary>
        [Authorize]
        [HttpPost("{id}/annotation/{idAnnotationItem}/signal")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> SignalAnnotation(long id, long idAnnotationItem, CreateSignalementRequest request)
        {
            // With [ApiController], this complex parameter is bound from the body. The route's
            // item id then overwrites any CommentOrAnnotationId the client sent, so the route
            // value always wins.
            request.CommentOrAnnotationId = idAnnotationItem;
            // The trailing false tells the shared signalement method that the target is an
            // annotation item.
            return Ok(await this._articleService.SignalCommentOrAnnotation(UserIdentity, id, request, false));
        }

        /// <summary>
        /// Signal a comment
        /// </summary>
        [Authorize]
        [HttpPost("{id}/comment/{idComment}/signal")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> SignalComment(long id, long idComment, CreateSignalementRequest request)
        {
            // Overwrites the body's CommentOrAnnotationId with the route's comment id before the
            // call.
            request.CommentOrAnnotationId = idComment;
            // The final argument is omitted, so the service's default applies. The annotation
            // route passes false explicitly.
            return Ok(await this._articleService.SignalCommentOrAnnotation(UserIdentity, id, request));
        }

        /// <summary>
        /// Approve signalement
        /// </summary>
        [Authorize]
        [HttpPut("signal/{idSignal}/approve")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ApproveSignalement(long idSignal)
        {
            // Approval omits the final argument and relies on its default. Rejection below passes
            // false to the same method.
            return Ok(await this._articleService.ApproveOrRejectSignalement(UserIdentity, idSignal));
        }

        /// <summary>
        /// Delete a signalement
        /// </summary>
        [Authorize]
        [HttpDelete("signal/{idSignal}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteSignal(long idSignal)
        {
            // Deletes a signalement by its own id, independent of any article.
            return Ok(await this._articleService.DeleteSignal(UserIdentity, idSignal));
        }

        /// <summary>
        /// Reject signalement
        /// </summary>
        [HttpPut("signal/{idSignal}/reject")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> RejectSignalement(long idSignal)
        {
            // Passing false as the last argument turns the shared approve-or-reject call into a
            // rejection.
            return Ok(await this._articleService.ApproveOrRejectSignalement(UserIdentity, idSignal, false));
        }
        #endregion


        #region Themes

        /// <summary>
        /// get all the themes
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/Themes")]
        [ProducesResponseType(typeof(List<ThemeDto>), 200)]
        public async Task<IActionResult> GetAllThemes()
        {
            // The absolute template makes this GET /Themes. No identity is passed, so every caller
            // receives the same list.
            return Ok(await _articleService.GetAllThemes());
        }
        #endregion
    }
}
