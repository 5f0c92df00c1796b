/*
 * Manages annotations attached to an article, the items (sources) stored under each annotation,
 * and per-user likes on those items, using the `_db` context and `_mapper` shared through the
 * partial class. `CreateOrAddItem` finds or creates the annotation for a card placement and then
 * appends one item per source, saving uploaded files along the way. The read methods load each
 * annotation together with its items and the items' likes before mapping to DTOs. Delete and
 * update methods throw `ApiError` when the target row is missing, while lookups hand whatever
 * `FirstOrDefaultAsync` returns, including null, straight to the mapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Com.Brimedor.Common.Extensions;
using Com.Brimedor.Common.Utilities;
using Com.Brimedor.Config;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting.Internal;
using Org.BouncyCastle.Asn1.Ocsp;

namespace Com.Brimedor.Services.Impls
{
	public partial class AnnotationService : IAnnotationService
	{
		
		
		public async Task<bool> CreateOrAddItem(UserIdentity user, long articleId, CreateAnnotationRequest request)
		{
			// An existing annotation matches only when the article, card object, charm, type and
			// position are equal and the one offset that belongs to that position is equal too;
			// e.g. a Top annotation with CardTop 10 matches a request with CardTop 10 whatever its
			// CardLeft holds.
			var annotation = await _db.Annotations.FirstOrDefaultAsync(c => c.ArticleId == articleId && c.CardObject == request.CardObject && c.CardCharm == request.CardCharm
			&& c.CardType == request.CardType && c.CardPosition == request.CardPosition && 
			(( c.CardPosition == CardPositionType.Top && c.CardTop == request.CardTop) || 
			 ( c.CardPosition == CardPositionType.Right && c.CardRight == request.CardRight) || 
			 ( c.CardPosition == CardPositionType.Bottom && c.CardBottom == request.CardBottom) ||
			 ( c.CardPosition == CardPositionType.Left && c.CardLeft == request.CardLeft)));

			if (annotation == null)
			{
				
				annotation = new Annotation();
				annotation.CreatedBy = user.Id;
				annotation.ArticleId = articleId;
				annotation.CardObject = request.CardObject;
				annotation.CardCharm = request.CardCharm;
				annotation.CardType = request.CardType;
				annotation.CardPosition = request.CardPosition;
				annotation.CardTop = request.CardTop;
				annotation.CardRight = request.CardRight;
				annotation.CardBottom = request.CardBottom;
				annotation.CardLeft = request.CardLeft;
				annotation.AnnotationText = request.AnnotationText;
				annotation.Slug = request.AnnotationText?.Slugify();
				await _db.Annotations.AddAsync(annotation);
				// Saving here, before any item is built, lets the database assign `annotation.Id`,
				// which each new item needs as its foreign key.
				await _db.SaveChangesAsync();
			}
			
			// save items
			if (request != null && request.Sources != null && request.Sources.Any())
			{
				// Each item is saved on its own pass, so if a later source fails, the annotation
				// and the items before it stay stored.
				foreach (DocumentRequest item in request.Sources)
				{
					AnnotationItem annotationItem = new AnnotationItem();
					annotationItem.AnnotationId = annotation.Id;
					annotationItem.Name = item.Name;
					annotationItem.Description = item.Description;
					annotationItem.Commentary = item.Commentary;
					annotationItem.Status = item.StatusType;

					if (item.Url != null)
					{	
						string fileName = Path.GetFileName(item.Url.FileName);
						string extension = Path.GetExtension(fileName);
						// The GUID prefix keeps names apart when two uploads share a file name;
						// e.g. "a.png" becomes "{AnnotationStorage}{guid}_a.png".
						string imagePath = $@"{_Constant.AnnotationStorage}{Guid.NewGuid()}_{fileName}";

						if (FileUtil.IsValidImageContentType(extension))
						{
							await FileUtil.ProcessImageFile(item.Url, imagePath);
						}


						// Image files are handed to `ImageUtil.UploadImage` and its result is
						// stored; any other file stores the storage path built above.
						annotationItem.Url = FileUtil.IsImageFile(extension) ? ImageUtil.UploadImage(item.Url) : imagePath;
					}
					await _db.AnnotationItems.AddAsync(annotationItem);
					await _db.SaveChangesAsync();
				}
			}
			return true;
		}

		public async Task<bool> Delete(UserIdentity user, long id)
		{
			var annotation = await _db.Annotations.FirstOrDefaultAsync(c => c.Id == id);
			if (annotation == null) throw new ApiError(_Constant.Annotation_Does_Not_Exist);

			_db.Annotations.Remove(annotation);
			await _db.SaveChangesAsync();

			return true;
		}
		
		public async Task<PaginationResult<AnnotationDto>> GetAll(UserIdentity user, long articleId, ListAnnotationRequest request)
		{
			request = request ?? new ListAnnotationRequest();
			// With no user, every annotation on the article is listed; with a user, only those the
			// user created or whose creator the user follows. Rows are ordered newest first by Id,
			// paged, and then mapped to DTOs.
			var paginationResult = (await Common.Utilities.DbUtil.QueryPagination(_db.Annotations.Include(c => c.AnnotationItems).ThenInclude(i => i.LikeAnnotationItems).Where(c => c.ArticleId == articleId && 
			(user == null || (c.CreatedBy == user.Id || c.Creator.FollowerUsers.Any(p => p.FollowerId == user.Id)))).OrderByDescending(c => c.Id), request.Page, request.PageSize)).TransferTo<Annotation, AnnotationDto>(_mapper);

			return paginationResult;
		}

		public async Task<AnnotationDto> GetBySlug(UserIdentity user, long articleId, string slug)
		{
			var annotation = await _db.Annotations.Include(c => c.AnnotationItems).ThenInclude(i => i.LikeAnnotationItems).FirstOrDefaultAsync(c => c.ArticleId == articleId && c.Slug == slug);
			
			return _mapper.Map<AnnotationDto>(annotation);
		}

		public async Task<AnnotationDto> GetByText(UserIdentity user, long articleId, string text)
		{
			var annotation = await _db.Annotations.Include(c => c.AnnotationItems).ThenInclude(i => i.LikeAnnotationItems).FirstOrDefaultAsync(c => c.ArticleId == articleId && c.AnnotationText == text);

			return _mapper.Map<AnnotationDto>(annotation);
		}

		public async Task<AnnotationDto> GetById(UserIdentity user, long id)
		{
			var annotation = await _db.Annotations.Include(c => c.AnnotationItems).ThenInclude(i => i.LikeAnnotationItems).FirstOrDefaultAsync(c => c.Id == id);

			return _mapper.Map<AnnotationDto>(annotation);
		}

		public async Task<bool> UpdateItem(UserIdentity user, long annotationItemId, UpdateAnnotationItemRequest request)
		{
			var item = await _db.AnnotationItems.FirstOrDefaultAsync(c => c.Id == annotationItemId);
			if (item == null) throw new ApiError(_Constant.AnnotationItem_Does_Not_Exist);

			// A null `Content` keeps the stored text, so a caller can change only the file.
			if (request.Content != null)
				item.Content = request.Content;

			if(request.Url != null)
			{
				string fileName = Path.GetFileName(request.Url.FileName);
				string extension = Path.GetExtension(fileName);
				string imagePath = $@"{_Constant.AnnotationStorage}{Guid.NewGuid()}_{fileName}";

				if (FileUtil.IsValidImageContentType(extension))
				{
					await FileUtil.ProcessImageFile(request.Url, imagePath);
				}

				item.Url = FileUtil.IsImageFile(extension) ? ImageUtil.UploadImage(request.Url) : imagePath;

			}			

			// Returns false when nothing changed, e.g. a request with neither `Content` nor `Url`.
			return await _db.SaveChangesAsync() > 0;
		}

		public async Task<bool> UpdateItemStatus(UserIdentity user, long id,  UpdateAnnotationItemStatusRequest request)
		{
			var annotationItem = await _db.AnnotationItems.FirstOrDefaultAsync(c => c.Id == id);
			if (annotationItem == null) throw new ApiError(_Constant.AnnotationItem_Does_Not_Exist);

			// Parsing ignores case, so "active" and "Active" give the same value; a name that
			// isn't in `Status` makes `Enum.Parse` throw.
			annotationItem.Status = Enum.Parse<Status>(request.Status, true);
			_db.AnnotationItems.Update(annotationItem);
			return await _db.SaveChangesAsync() > 0;
		}

		public async Task<bool> DeleteItem(UserIdentity user, long id)
		{
			var annotationItem = await _db.AnnotationItems.FirstOrDefaultAsync(c => c.Id == id);
			if (annotationItem == null) throw new ApiError(_Constant.AnnotationItem_Does_Not_Exist);

			_db.AnnotationItems.Remove(annotationItem);
			await _db.SaveChangesAsync();

			return true;
		}

		/// <summary>
		/// Liking an already-liked item, or unliking one with no like, changes nothing, so
		/// `SaveChangesAsync` returns 0 and the method returns false.
		/// </summary>
		public async Task<bool> LikeOrDislikeAnnotationItem(UserIdentity user, long itemId, bool like = true)
		{
			var likeAnnotationItem = await _db.LikeAnnotationItems.FirstOrDefaultAsync(c => c.UserId == user.Id && c.AnnotationItemId == itemId);
			if (like)
			{
				if (likeAnnotationItem == null)
				{
					likeAnnotationItem = new LikeAnnotationItem();
					likeAnnotationItem.UserId = user.Id;
					likeAnnotationItem.AnnotationItemId = itemId;
					await _db.AddAsync(likeAnnotationItem);
				}
			}
			else
			{
				if (likeAnnotationItem != null)
				{
					_db.Remove(likeAnnotationItem);
				}
			}
			return await _db.SaveChangesAsync() > 0;
		}
	}
}
