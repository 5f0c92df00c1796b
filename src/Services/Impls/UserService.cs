/*
 * Service layer for user accounts that routes every call through the shared WorkContext:
 * repository reads and writes go through its UnitOfWork, tokens are issued by its AccountUtil, and
 * OTP traffic goes to an external service whose base URL comes from configuration. Sign-in paths
 * (OAuth, mail and password, new mail account, password set) each end by building a UserConnected
 * with a connection token, a DTO and a NEW_USER or OLD_USER marker. Profile edits, step changes
 * and voting toggles load the entity, mutate it, mark it updated and commit with DoneAsync.
 * Password reset pairs a stored token, created on request, with a later check of its age before
 * the password is replaced.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Constants;
using Com.Brimedor.Models.CustomExceptions;
using Com.Brimedor.Models.Exceptions;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Constants;
using Com.Brimedor.Models;
using Microsoft.Extensions.Options;
using Com.Brimedor.Services.Impls;

namespace Com.Brimedor.Services.Impls;

public class UserService : IUserService
{
    /// <summary>
    /// The string argument is resolved with the repository's address lookup, and the entity is
    /// mapped to a DTO.
    /// </summary>
    public async Task<UserDto> GetUserById(string address)
    {
        var itemEntity = await WorkContext.UnitOfWork.UserRepository.GetByAddress(address);
        return itemEntity.AsUserDto();
    }

    public async Task<UserDto> GetUserByAddress(UserIdentity usr, string address)
    {
        var itemEntity = await WorkContext.UnitOfWork.UserRepository.GetByAddress(address);
        return itemEntity.AsUserDto();
    }

    /// <summary>
    /// The encrypted payload is deciphered into an OAuthRequest; the user is matched by email first
    /// and by wallet address only when no email match exists.
    /// </summary>
    public async Task<UserConnected> GetOrCreateUserByAddress(EncryptedData request)
    {
        var oauthRequest = DefaultApp.InternalApi.AccountUtil.DecipherAndDeserialize<OAuthRequest>(request.EncodedData);
        var entity = await WorkContext.UnitOfWork.UserRepository.GetByMailOrDefault(oauthRequest.Email)
            ?? await WorkContext.UnitOfWork.UserRepository.GetUserByAddress(oauthRequest.Address);
        // The type is fixed before the null branch reassigns entity, so NEW_USER is reported only
        // when neither lookup found a user.
        var type = entity == null ? BrimedorString.NEW_USER : BrimedorString.OLD_USER;
        if (entity == null)
        {
            // A LoginStep of 2 in the request is passed on as a boolean flag; the congratulation
            // mail is queued only for newly created users.
            entity = await WorkContext.UnitOfWork.UserRepository
                .CreateUserByMail(oauthRequest.Email, oauthRequest.ReferralCode, oauthRequest.Address, oauthRequest.LoginStep == 2);
            await WorkContext.UnitOfWork.EmailRepository.CreateCongratMail(entity);
        }

        return new UserConnected
        {
            AccessToken = WorkContext.AccountUtil.GetConnexionTokenOnly(entity.AsUserIdentity()),
            Type = type,
            User = entity.AsUserDto()
        };
    }

    /// <summary>
    /// Returns true only when the email belongs to no user and a whitelist mail was queued; an
    /// existing user yields false with nothing sent.
    /// </summary>
    public async Task<bool> Whitelist(WhitelistRequest request)
    {
        var itemEntity = await WorkContext.UnitOfWork.UserRepository.GetByMailOrDefault(request.email);
        if (itemEntity is null)
        {
            await WorkContext.UnitOfWork.EmailRepository.CreateWhitelistMail(request.email);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Paging metadata echoes the request's Skip and Take, while the total count comes from the
    /// repository result.
    /// </summary>
    public async Task<PaginationResult<UserDto>> GetAll(ListUserRequest request)
    {
        var itemEntities = await WorkContext.UnitOfWork.UserRepository.GetList(request);
        return new PaginationResult<UserDto>
        {
            TotalRowCount = itemEntities.TotalRowCount,
            Skip = request.Skip,
            PageSize = request.Take,
            Rows = itemEntities.Rows.Select(c => c.AsUserDto()).ToList()
        };
    }

    public async Task<bool> DeleteUser(string userId)
    {
        var user = await WorkContext.UnitOfWork.UserRepository.GetById(userId);
        await WorkContext.UnitOfWork.UserRepository.DeleteUser(user);
        return true;
    }

    public async Task<bool> UpdateUser(UserIdentity user, string address, UpdateUserRequest request)
    {
        var entity = await WorkContext.UnitOfWork.UserRepository.GetByAddress(address);
        Console.WriteLine($"userentity: {entity.Id}");
        // Non-admins may edit only the profile whose Id matches their identity; admins may edit
        // any profile.
        if (entity.Id != user.Id && user.Role != Role.Admin)
            throw new BrimedorClientException(ExceptionsEnum.GENERIC_EXCEPTION, default,
                "You can only update your own profile.");

        // Each optional field falls back to the stored value when the request value is null or
        // normalizes to null, so omitted fields are left unchanged.
        entity.UserName = request.Username.NormalizeOrDefault() ?? entity.UserName;
        entity.BoughtAlpha = request.BoughtAlpha ?? entity.BoughtAlpha;

        // The null guard lets a missing location skip validation; a non-blank value must parse to
        // an integer from 0 to 7 inclusive, so "3" is stored as "3" while "8" or "x" throws.
        if (!string.IsNullOrWhiteSpace((request.Location ?? "").NormalizeOrDefault()))
        {
            if (int.TryParse(request.Location.NormalizeOrDefault(), out var location) &&
                (location is >= 0 and <= 7))
            {
                entity.Location = location.ToString();
            }
            else
            {
                throw new BrimedorClientException(ExceptionsEnum.GENERIC_EXCEPTION, default,
                    "Location contains an invalid character.");
            }
        }

        entity.ReferralCode = request.ReferralCode.NormalizeOrDefault() ?? entity.ReferralCode;

        
        // Update only marks the entity; the changes are written when DoneAsync commits, and its
        // result is returned.
        WorkContext.UnitOfWork.UserRepository.Update(entity);
        return await WorkContext.UnitOfWork.DoneAsync();
    }


    public async Task<UserConnected> LoginByMailAndPassword(LoginRequest request)
    {
        // A null result covers both an unknown email and a wrong password, so both produce the
        // same USER_NOT_FOUND error.
        var userEntity = await WorkContext.UnitOfWork.UserRepository.GetByMailAndPassword(request.Email, request.Password);
        if (userEntity is null)
        {
            throw new BrimedorClientException(ExceptionsEnum.USER_NOT_FOUND,
                "Incorrect username or password. Please try again.");
        }

        var token = WorkContext.AccountUtil.GetConnexionTokenOnly(userEntity.AsUserIdentity());

        return new UserConnected
        {
            Type = BrimedorString.OLD_USER,
            User = userEntity.AsUserDto(),
            AccessToken = token
        };
    }

    /// <summary>
    /// Rejects an email already in use, then creates the account, queues a congratulation mail and
    /// signs the new user in.
    /// </summary>
    public async Task<UserConnected> CreateUserByMail(string mail)
    {
        var user = await WorkContext.UnitOfWork.UserRepository.GetByMailOrDefault(mail);

        if (user is not null)
        {
            throw new BrimedorClientException(ExceptionsEnum.GENERIC_EXCEPTION, default,
                "This email has already been used");
        }

        var entity = await WorkContext.UnitOfWork.UserRepository.CreateUserByMail(mail);
        await WorkContext.UnitOfWork.EmailRepository.CreateCongratMail(entity);

        return new UserConnected
        {
            AccessToken = WorkContext.AccountUtil.GetConnexionTokenOnly(entity.AsUserIdentity()),
            Type = BrimedorString.NEW_USER,
            User = entity.AsUserDto()
        };
    }

    /// <summary>
    /// The repository sets the password for the mail and returns the user, who is then signed in
    /// and reported as NEW_USER.
    /// </summary>
    public async Task<UserConnected> SetPassword(SetPasswordRequest request)
    {
        var userEntity = await WorkContext.UnitOfWork.UserRepository.UpdatePassword(request.mail, request.Password);
        return new UserConnected
        {
            Type = BrimedorString.NEW_USER,
            User = userEntity.AsUserDto(),
            AccessToken = WorkContext.AccountUtil.GetConnexionTokenOnly(userEntity.AsUserIdentity())
        };
    }

    /// <summary>
    /// Read from configuration on every access, so the OTP endpoints follow the current
    /// "Mpc:BaseUrl" value.
    /// </summary>
    static string mpcBaseUrl => WorkContext.Configuration["Mpc:BaseUrl"];

    /// <summary>
    /// The body returned by the OTP service is mailed as the code, with an expiry 30 minutes after
    /// the local current time; errors arrive as exceptions, so the method returns true whenever it
    /// completes.
    /// </summary>
    public async Task<bool> GetOtpByMailAsync(MpcOtpRequest request)
    {
        var result = await RequestOtpAsync(request);
        await WorkContext.UnitOfWork.EmailRepository.CreateMailOtp(new MailOtpMetaData()
        {
            Email = request.email,
            Username = request.username,
            Otp = result,
            ExpiredTime = DateTime.Now.AddMinutes(30),
            UrlToConfirmMail = String.Empty
        });
        return true;
    }

    /// <summary>
    /// With the default false flag, a registered email is rejected before the external service is
    /// contacted; the response body is returned whatever the HTTP status.
    /// </summary>
    private async Task<string> RequestOtpAsync(MpcOtpRequest request, bool allowExistingEmail = false)
    {
        if(!allowExistingEmail){
            var user = await WorkContext.UnitOfWork.UserRepository.GetByMailOrDefault(request.email);

            if (user is not null)
            {
                throw new BrimedorClientException(ExceptionsEnum.IMPOSSIBLE_MAIL, default,
                    "This email has already been used by a relevant account. Please connect instead");
            }
        }

        using var httpClient = new HttpClient();
        var response =
            await httpClient.PostAsync($"{mpcBaseUrl}/otp", request.AsFormUrlEncodedContent());
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Code is 0 on success and the HTTP status otherwise, for example 404; Msg holds the raw body
    /// on failure, and the body is parsed as JSON in both cases.
    /// </summary>
    public async Task<McpOtpCheckingResponse> CheckOpt(MpcOtpChecking request)
    {
        using var httpClient = new HttpClient();
        var response =
            await httpClient.PostAsync($"{mpcBaseUrl}/otp_checking", request.AsFormUrlEncodedContent());
        var result = await response.Content.ReadAsStringAsync();
        return new McpOtpCheckingResponse()
        {
            Code = response.IsSuccessStatusCode ? 0 : (int)response.StatusCode,
            Msg = response.IsSuccessStatusCode ? "success" : result,
            Response = JsonAndFormHelper.FromJsonString<McpOtpCheckingResponse.ResponseItem>(result)
        };
    }

    /// <summary>
    /// Loads the user by id, overwrites LoginStep and commits the change.
    /// </summary>
    public async Task<bool> UpdateUserStep(string id, int step)
    {
        var user = await WorkContext.UnitOfWork.UserRepository.GetById(id);
        
        user.LoginStep = step;
        WorkContext.UnitOfWork.UserRepository.Update(user);
        return await WorkContext.UnitOfWork.DoneAsync();
    }

    public async Task<bool> ToggleVoting(string id)
    {
        var user = await WorkContext.UnitOfWork.UserRepository.GetById(id);
        
        // Flips the stored flag, so two calls restore the original value.
        user.Voted = !user.Voted;
        WorkContext.UnitOfWork.UserRepository.Update(user);
        return await WorkContext.UnitOfWork.DoneAsync();
    }

    /// <summary>
    /// The user is fetched by mail before the token is created, and both the token and the user are
    /// handed to the reset mail.
    /// </summary>
    public async Task<bool> RequestForResetPassword(string mail)
    {
        var user = await WorkContext.UnitOfWork.UserRepository.GetByMail(mail);
        
        
        var token = await WorkContext.UnitOfWork.UserRepository.CreatePasswordResetToken(mail);
        await WorkContext.UnitOfWork.EmailRepository.CreateMailResetPassword(token, null, user);

        
        
        return true;
    }

    public async Task<bool> ResetPassword(SetPasswordRequest request)
    {
        var token = await WorkContext.UnitOfWork.UserRepository.GetResetPasswordToken(request.mail,request.Token);
        
        // ExpiredTime is read as a number of minutes since CreatedTime on the local clock: a token
        // created 31 minutes ago with ExpiredTime 30 is rejected.
        if (token == null || (DateTime.Now - token.CreatedTime).TotalMinutes > token.ExpiredTime)
        {
            // Only an existing stale token is marked expired; a missing token goes straight to the
            // exception.
            if (token != null)
            {
                WorkContext.UnitOfWork.UserRepository.ExpireResetToken(token);
            }
            throw new BrimedorClientException(ExceptionsEnum.EXPIRED_RESET_TOKEN, default,
                "Le lien de réinitialisation a expiré. Veuillez redemander un lien de réinitialisation.");
        }
        var user = await WorkContext.UnitOfWork.UserRepository.GetByMail(request.mail);
   

        WorkContext.UnitOfWork.UserRepository.UpdatePasswordUser(request.mail, request.Password,user.Id);
        // Expiring the token after the password change makes each reset link usable once.
        WorkContext.UnitOfWork.UserRepository.ExpireResetToken(token);
        
        return true;
    }

    public async Task<int> CountUsers(CountRequest request)
    {
        // The count is taken in memory after GetAll has loaded every user.
        var users = await WorkContext.UnitOfWork.UserRepository.GetAll();
        return users.Count();
    }

    public async Task<bool> DeleteMyAccount(UserIdentity user)
    {

        // The account removed is always the caller's own, found by the Id in their identity.
        var entity = await WorkContext.UnitOfWork.UserRepository.GetById(user.Id);

        await WorkContext.UnitOfWork.UserRepository.DeleteUser(entity);

    
        return true;
    }
}
