using Microsoft.EntityFrameworkCore;
using System.Linq;
using Brimedor.Exceptions;
using System.Threading.Tasks;
using Com.Brimedor.Models.Utilities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Domains.Entities;
using System;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Constants;
using Com.Brimedor.Models.CustomExceptions;

namespace Com.Brimedor.Repositories
{
    /// <summary>
    /// Repository for users, with paged search and lookup by WalletID.
    /// </summary>
    public class UserRepository : RepositoryBase<User>
    {
        public UserRepository(BrimedorContext context) : base(context)
        {
        }

        /**
         * Get a list of users by filtering and pagination
         */
        public async Task<PaginationResult<User>> GetAllAsync(ListUserRequest request)
        {
            try
            {
                IQueryable<User> users = _entities.AsNoTracking();
                if (!string.IsNullOrEmpty(request.Search))
                {
                    // Matches either the name or the first name with a SQL LIKE. Case sensitivity
                    // depends on the column collation, and a null or empty Search applies no filter.
                    users = users.Where(w => w.LastName.Contains(request.Search) || w.FirstName.Contains(request.Search));
                }
                var result = new PaginationResult<User>();
                // The page metadata is filled in before ApplyPagination runs, which receives the
                // result object as well as the request.
                result.Pagination.CurrentPage = request.Page;
                result.Pagination.PageSize = request.PageSize;
                result.Pagination.Sorters = request.sorters;
                result.Rows = await users.ApplyPagination(request, result).ToListAsync();
                return result;

            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetAllAsync), ex);
            }
        }

        /**
         * Get a user by its public address
         */
        public async Task<User> GetUserByAddress(string address)
        {
            try
            {
                // Returns null when no user has this WalletID. The returned user is untracked.
                if (address is null) return null;
                return await _entities.AsNoTracking().FirstOrDefaultAsync(e => e.WalletID == address);
            }
            catch (System.Exception ex)
            {
                throw new RepositoryException(nameof(GetUserByAddress), ex);
            }
        }

        /**
         * Get a user by its public address: the wallet address, or the id of an account made by
         * mail, which has no wallet
         */
        public async Task<User> GetByAddress(string address)
        {
            return await WithProfile().FirstOrDefaultAsync(u => u.WalletID == address || u.Id == address)
                ?? throw NotFound(address);
        }

        /**
         * Get a user by its mail; null when no user has it
         */
        public async Task<User> GetByMailOrDefault(string mail)
        {
            if (mail is null) return null;
            return await WithProfile().FirstOrDefaultAsync(u => u.Mail == mail);
        }

        /**
         * Get a user by its mail
         */
        public async Task<User> GetByMail(string mail)
        {
            return await GetByMailOrDefault(mail) ?? throw NotFound(mail);
        }

        /**
         * Get a user by its id
         */
        public async Task<User> GetById(string id)
        {
            return await GetByIdOrDefault(id, true) ?? throw NotFound(id);
        }

        /**
         * Get a user by its id, with its profile and informations; null when there is none
         */
        public async Task<User> GetByIdOrDefault(string id, bool tracking = false)
        {
            return await (tracking ? WithProfile() : WithProfile().AsNoTracking()).FirstOrDefaultAsync(u => u.Id == id);
        }

        /**
         * Get the user whose mail and password (compared as Utils.Hash) match; null otherwise
         */
        public async Task<User> GetByMailAndPassword(string mail, string password)
        {
            if (password is null)
            {
                return null;
            }
            var hash = password.Hash();
            return await WithProfile().FirstOrDefaultAsync(u => u.Mail == mail && u.Password == hash);
        }

        /**
         * Create and save a user known by its mail, with its informations and profile
         */
        public async Task<User> CreateUserByMail(string mail, string referralCode = null, string walletId = null, bool secondLoginStep = false)
        {
            var id = Guid.NewGuid().ToString();
            var user = new User
            {
                Id = id,
                UserName = mail,
                Mail = mail,
                ReferralCode = referralCode,
                WalletID = walletId,
                LoginStep = secondLoginStep ? 2 : 0,
                Status = Status.Activer,
                Roles = new List<Role> { Role.User },
                Informations = new UserInformations { UserId = id },
                Profil = new Profil { TerminologyPremium = DefaultTerminology }
            };
            await InsertAsync(user);
            await _context.SaveChangesAsync();
            return user;
        }

        /**
         * One page of users, as GetAllAsync filters and pages them
         */
        public Task<PaginationResult<User>> GetList(ListUserRequest request) => GetAllAsync(request);

        /**
         * Delete a user with its notifications and reset tokens (their links to the user do not
         * cascade)
         */
        public async Task DeleteUser(User user)
        {
            _context.Notifications.RemoveRange(_context.Notifications.Where(n => n.UserId == user.Id || n.SubscribedUserId == user.Id));
            _context.PasswordResetTokens.RemoveRange(_context.PasswordResetTokens.Where(t => t.UserId == user.Id));
            Delete(user);
            await _context.SaveChangesAsync();
        }

        /**
         * Set the password (stored as Utils.Hash) of the user with this mail
         */
        public async Task<User> UpdatePassword(string mail, string password)
        {
            var user = await GetByMail(mail);
            user.Password = password.Hash();
            await _context.SaveChangesAsync();
            return user;
        }

        /**
         * Create and save a reset token for the user with this mail, valid ResetTokenValidity
         * minutes
         */
        public async Task<PasswordResetToken> CreatePasswordResetToken(string mail)
        {
            var user = await GetByMail(mail);
            var token = new PasswordResetToken
            {
                Token = Infrastructure.Helpers.Utils.GenerateRandomToken(),
                UserId = user.Id,
                CreatedTime = DateTime.Now,
                ExpiredTime = ResetTokenValidity
            };
            _context.PasswordResetTokens.Add(token);
            await _context.SaveChangesAsync();
            return token;
        }

        /**
         * The reset token with this value, given to the user with this mail; null otherwise
         */
        public async Task<PasswordResetToken> GetResetPasswordToken(string mail, string token)
        {
            return await _context.PasswordResetTokens
                .FirstOrDefaultAsync(t => t.Token == token && t.User.Mail == mail);
        }

        /**
         * Make a reset token unusable: its validity becomes 0 minutes
         */
        public void ExpireResetToken(PasswordResetToken token)
        {
            token.ExpiredTime = 0;
            _context.PasswordResetTokens.Update(token);
            _context.SaveChanges();
        }

        /**
         * Set the password (stored as Utils.Hash) of the user with this id and mail
         */
        public void UpdatePasswordUser(string mail, string password, string userId)
        {
            var user = _entities.FirstOrDefault(u => u.Id == userId && u.Mail == mail) ?? throw NotFound(mail);
            user.Password = password.Hash();
            user.UpdatedAt = DateTime.Now;
            _context.SaveChanges();
        }

        /// <summary>
        /// Minutes a password reset token stays valid.
        /// </summary>
        public const double ResetTokenValidity = 30;

        /// <summary>
        /// The word a new user's profile uses for its publications.
        /// </summary>
        public const string DefaultTerminology = "projet";

        private IQueryable<User> WithProfile() => _entities.Include(u => u.Profil).Include(u => u.Informations);

        private static BrimedorClientException NotFound(string key)
            => new(ExceptionsEnum.USER_NOT_FOUND, $"User not found: {key}");
    }
}
