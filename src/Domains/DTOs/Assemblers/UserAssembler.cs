/*
 * Turns User entities into three shapes of growing detail: a light summary for embedding in other
 * DTOs, a full profile with activity counts, and the connected-user view. Single conversions
 * return null for a null input, while the collection and paging overloads convert lazily on
 * enumeration. Picture is exposed as Avatar in every shape.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models.Response;
using System.Collections.Generic;
using System.Linq;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// The full UserDto takes its counts from loaded navigation collections, and a null Articles,
    /// Fans, Pdzs or Contributors collection gives 0. For example, a user whose Articles holds 3
    /// entries and whose Fans is not loaded shows NbArticles 3 and NbFans 0. WaitingReasonLabel is
    /// left null while WaitingReason is copied, and Mail becomes Email.
    /// </summary>
    public static class UserAssembler
    {
        /// <summary>
        /// Conversions des objets User en UserLightDto
        /// </summary>
        public static UserLightDto ToUserLightDto(this User u)
            => u is null ? null : new()
            {
                UserId = u.Id,
                UserName = u.UserName,
                Firstname = u.FirstName,
                Lastname = u.LastName,
                Avatar = u.Picture,
                LastConnectionTimestamp = u.LastConnectionTimestamp
            };

        /// <summary>
        /// Conversions des objets User en UserDto
        /// </summary>
        public static UserDto ToUserDto(this User u)
            => u is null ? null : new()
            {
                UserId = u.Id,
                UserName = u.UserName,
                Firstname = u.FirstName,
                Lastname = u.LastName,
                Residence = u.Residence,
                OtherResidence = u.OtherResidence,
                Residence2 = u.Residence2,
                OtherResidence2 = u.OtherResidence2,
                Resources = u.Resources,
                OtherResource = u.OtherResource,
                Formats = u.Formats,
                OtherFormat = u.OtherFormat,
                Phone = u.Phone,
                Avatar = u.Picture,
                Status = u.Status.ToString(),
                CreatedAt = u.CreatedAt,
                NbArticles = u.Articles?.Count ?? 0,
                NbFans = u.Fans?.Count ?? 0,
                NbPdz = u.Pdzs?.Count ?? 0,
                NbContributions = u.Contributors?.Count ?? 0,
                State = u.State,
                WaitingReasonLabel = null,
                WaitingReason = u.WaitingReason,
                PonctualConnection = u.PonctualConnection,
                ValidationToken = u.ValidationToken,
                NextActionTime = u.NextActionTime,
                UserInvitationTypeId = u.UserInvitationTypeId,
                MyPortfolioLink = u.MyPortfolioLink,
                LastConnectionTimestamp = u.LastConnectionTimestamp,
                IsOnline = u.IsOnline,
                IsInactive = u.IsInactive,
                Email = u.Mail,
                IsVerified = u.IsVerified,
                Roles = u.Roles.ToList(),
            };

        /// <summary>
        /// Connected-user view: UserId is converted with ToString, and only profile, state and role
        /// fields are copied, without the activity counts, Email, ValidationToken or residence
        /// details beyond Residence.
        /// </summary>
        public static UserConnected ToUserConnectedDto(this User u)
         => u is null ? null : new()
         {
             UserId = u.Id.ToString(),
             UserName = u.UserName,
             Firstname = u.FirstName,
             Lastname = u.LastName,
             Avatar = u.Picture,
             Residence = u.Residence,
             Formats = u.Formats,
             Phone = u.Phone,
             State = u.State,
             Status = u.Status.ToString(),
             MyPortfolioLink = u.MyPortfolioLink,
             LastConnectionTimestamp = u.LastConnectionTimestamp,
             IsInactive = u.IsInactive,
             IsVerified = u.IsVerified,
             Roles = u.Roles.ToList(),
         };
        /// <summary>
        /// Lazy; a null sequence gives null.
        /// </summary>
        public static IEnumerable<UserDto> ToUserDto(this IEnumerable<User> j)
            => j?.Select(u => u.ToUserDto());
        /// <summary>
        /// Lazy; a null sequence gives null.
        /// </summary>
        public static IEnumerable<UserLightDto> ToUserLightDto(this IEnumerable<User> j)
            => j?.Select(u => u.ToUserLightDto());
        /// <summary>
        /// Paging counters are copied unchanged. Each row becomes a full UserDto, so every row's
        /// navigation collections are read for its counts when Rows is enumerated.
        /// </summary>
        public static PaginationResult<UserDto> ToUserDto(this PaginationResult<User> j)
            => j is null ? null : new()
            {
                PageCount = j.PageCount,
                RowCount = j.RowCount,
                Rows = j.Rows.ToUserDto(),
                CurrentPage = j.CurrentPage,
                PageSize = j.PageSize,
                TotalRowCount = j.TotalRowCount
            };

    }
}
