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
    [Route("[controller]")]
    [ApiController]
    public class ArticlesController : BaseController
    {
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
            return Ok(await this._articleService.GetAsync(id));
        }

        /// <summary>
        /// Create an article
        /// </summary>
        [Authorize]
        [HttpPost]
        [ProducesResponseType(typeof(ArticleDto), 200)]
        public async Task<IActionResult> Create([FromBody] CreateArticleRequest request)
        {

            return Ok(await this._articleService.CreateAsync(this.RequestUserId, request));
        }

        /// <summary>
        /// Upload article file: json document
        /// </summary>
        [HttpPut("upload/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Upload(long id, [FromForm] UploadArticleFilesRequest request)
        {
            return Ok(await this._articleService.UploadAsync(this.RequestUserId, id, request.FileInstanceDocument));
        }

        /// <summary>
        /// Upload article file by part: json document
        /// </summary>
        [HttpPut("upload_by_part/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UploadByPart(long id, [FromForm] UploadArticleFilesByPartRequest request)
        {
            var res = await this._articleService.UploadByPartAsync(this.RequestUserId, id, request.FileInstanceDocument);
            if (request.Part == request.TotalPart)
                _ = await this._articleService.ConcatPartFileAsync(this.RequestUserId, id, new ConcatFileRequest()
                {
                    Key = request.FileInstanceDocument.Key
                });

            return Ok(res);
        }

        /// <summary>
        /// Concatenate the uploaded parts of an article file
        /// </summary>
        [HttpPost("concat_file/{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ConcatFile(long id, [FromForm] ConcatFileRequest request)
        {
            var res = await this._articleService.ConcatPartFileAsync(this.RequestUserId, id, request);

            return Ok(res);
        }

        /// <summary>
        /// Update an article
        /// </summary>
        [Authorize]
        [HttpPut("{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Update(long id, [FromBody] UpdateArticleRequest request)
        {
            return Ok(await this._articleService.UpdateAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Get all articles
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [ProducesResponseType(typeof(PaginationResult<ArticleLightDto>), 200)]
        public async Task<IActionResult> GetAll([FromQuery] ListArticleRequest request)
        {
            return Ok(await this._articleService.GetAllAsync(request));
        }

        /// <summary>
        /// Delete an article
        /// </summary>
        [Authorize]
        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Delete(long id)
        {
            return Ok(await this._articleService.DeleteAsync(this.RequestUserId, id));
        }

        /// <summary>
        /// get contribution
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/contribution/{id}")]
        [ProducesResponseType(typeof(ContributorDto), 200)]
        public async Task<IActionResult> GetContribution(long id)
        {
            return Ok(await this._articleService.GetContributionAsync(id));
        }

        /// <summary>
        /// get all contribution
        /// </summary>
        [AllowAnonymous]
        [HttpGet("/contribution")]
        [ProducesResponseType(typeof(PaginationResult<ContributorLightDto>), 200)]
        public async Task<IActionResult> GetAllContribution([FromQuery] ListContributionRequest request)
        {
            return Ok(await this._articleService.GetAllContributionAsync(request));
        }

        /// <summary>
        /// Contribute
        /// </summary>
        [Authorize]
        [HttpPost("{id}/contribute")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Contribute(long id, [FromBody] ContributionRequest request)
        {
            return Ok(await this._articleService.ContributeAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Update contribution status
        /// </summary>
        [Authorize]
        [HttpPut("/contribution/{id}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateContributionStatus(long id, [FromBody] UpdateStatusRequest request)
        {
            return Ok(await this._articleService.UpdateContributionStatusAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// support
        /// </summary>
        [Authorize]
        [HttpPost("{id}/support")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Support(long id, [FromBody] FinanceRequest request)
        {
            return Ok(await this._articleService.SupportAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Follow or unfollow an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/toggle-follow")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ToggleFollow(long id)
        {
            return Ok(await this._articleService.ToggleFollowAsync(this.RequestUserId, id));
        }

        /// <summary>
        /// Vote for an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/voter")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> VoterProjet(long id, [FromBody] VoteRequest request)
        {
            return Ok(await this._articleService.VoterAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Update the status of an article
        /// </summary>
        [Authorize]
        [HttpPut("{id}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateStatus(long id, [FromBody] UpdateStatusRequest request)
        {
            return Ok(await this._articleService.UpdateStatusAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Comment an article
        /// </summary>
        [Authorize]
        [HttpPost("{id}/comment")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> Comment(long id, [FromBody] CommentRequest request)
        {
            return Ok(await this._articleService.CommentAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Get All Comment
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{id}/comment")]
        [ProducesResponseType(typeof(List<CommentDto>), 200)]
        public async Task<IActionResult> GetAllComment(long id)
        {
            return Ok(await this._articleService.GetAllCommentAsync(id));
        }

        /// <summary>
        /// Like or dislike a comment
        /// </summary>
        [Authorize]
        [HttpPost("{id}/like-dislike-comment")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> LikeOrDislikeComment(long id, [FromBody] LikerRequest request)
        {
            return Ok(await this._articleService.LikeOrDislikeCommentAsync(this.RequestUserId, id, request));
        }

        /// <summary>
        /// Delete a comment
        /// </summary>
        [Authorize]
        [HttpDelete("{id}/comment/{idComment}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteComment(long idComment)
        {
            return Ok(await this._articleService.DeleteCommentAsync(this.RequestUserId, idComment));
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
            return Ok(await _annotationService.GetAsync(annotationId));
        }

        /// <summary>
        /// Get an annotation by key
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{articleId}/annotation")]
        [ProducesResponseType(typeof(AnnotationDto), 200)]
        public async Task<IActionResult> GetAnnotationBy(long articleId, [FromQuery] string? slug, [FromQuery] string? text)
        {
            return Ok(await _annotationService.GetByAsync(articleId, slug, text));
        }

        /// <summary>
        /// Get all annotations of an article
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{articleId}/annotation/all")]
        [ProducesResponseType(typeof(PaginationResult<AnnotationDto>), 200)]
        public async Task<IActionResult> GetAllAnnotations(long articleId, [FromQuery] ListAnnotationRequest request)
        {
            return Ok(await _annotationService.GetAllAsync(articleId, request));
        }

        /// <summary>
        /// Create an annotation
        /// </summary>
        [AllowAnonymous]
        [HttpPost("{articleId}/annotation")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> CreateAnnotation(long articleId, [FromBody] CreateAnnotationRequest request)
        {
            return Ok(await this._articleService.AnnotateAsync(RequestUserId, articleId, request));
        }

        /// <summary>
        /// Update an annotation
        /// </summary>
        [Authorize]
        [HttpPut("{articleId}/annotation/{annotationItemId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemRequest request)
        {
            return Ok(await _articleService.UpdateAnnotationItemAsync(RequestUserId, annotationItemId, request));
        }

        /// <summary>
        /// Update the status of an annotation
        /// </summary>
        [Authorize]
        [HttpPut("{articleId}/annotation/{annotationItemId}/update-status")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> UpdateStatusAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemStatusRequest request)
        {
            return Ok(await _articleService.UpdateAnnotationItemStatusAsync(RequestUserId, annotationItemId, request));
        }

        /// <summary>
        /// Delete an annotation
        /// </summary>
        [Authorize]
        [HttpDelete("{articleId}/annotation/{annotationId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteAnnotation(long annotationId)
        {
            return Ok(await _annotationService.DeleteAsync(annotationId));
        }

        /// <summary>
        /// Delete an annotation item
        /// </summary>
        [Authorize]
        [HttpDelete("{articleId}/annotation/item/{annotationItemId}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteAnnotationItem(long annotationItemId)
        {
            return Ok(await _articleService.DeleteItemAsync(RequestUserId, annotationItemId));
        }

        /// <summary>
        /// Like or Dislike an annotationitem
        /// </summary>
        [Authorize]
        [HttpPost("{id}/like-dislike-annotationitem")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> LikeOrDislikeAnnotationItem(long id, [FromBody] LikerRequest request)
        {
            return Ok(await _annotationService.LikeOrDislikeAnnotationItemAsync(RequestUserId, id, request));
        }

        /// <summary>
        /// Signal an annotation
        /// </summary>
        [Authorize]
        [HttpPost("{id}/annotation/{idAnnotationItem}/signal")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> SignalAnnotation(long idAnnotationItem, CreateSignalementRequest request)
        {
            return Ok(await this._annotationService.SignalAsync(RequestUserId, idAnnotationItem, request));
        }

        /// <summary>
        /// Signal a comment
        /// </summary>
        [Authorize]
        [HttpPost("{id}/comment/{idComment}/signal")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> SignalComment(long idComment, CreateSignalementRequest request)
        {
            return Ok(await this._articleService.SignalCommentAsync(RequestUserId, idComment, request));
        }

        /// <summary>
        /// Approve signalement
        /// </summary>
        [Authorize]
        [HttpPut("signal/{idSignal}/approve")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> ApproveSignalement(long idSignal)
        {
            return Ok(await this._annotationService.ApproveSignalementAsync(RequestUserId, idSignal));
        }

        /// <summary>
        /// Delete a signalement
        /// </summary>
        [Authorize]
        [HttpDelete("signal/{idSignal}")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> DeleteSignal(long idSignal)
        {
            return Ok(await this._annotationService.DeleteSignalementAsync(RequestUserId, idSignal));
        }

        /// <summary>
        /// Reject signalement
        /// </summary>
        [HttpPut("signal/{idSignal}/reject")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<IActionResult> RejectSignalement(long idSignal)
        {
            return Ok(await this._annotationService.RejectSignalementAsync(RequestUserId, idSignal));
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
            var dtos = await _articleService.GetAllThemeAsync();
            return Ok(dtos);
        }
        #endregion
    }
}
