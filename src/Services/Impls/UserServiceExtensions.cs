using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models;

namespace Com.Brimedor.Services.Impls;

/// <summary>
/// Conversions and string clean-up used by UserService.
/// </summary>
public static class UserServiceExtensions
{
    public static UserDto AsUserDto(this User user) => user.ToUserDto();

    /// <summary>
    /// The identity the services and the token work with; null for no user.
    /// </summary>
    public static UserIdentity AsUserIdentity(this User user)
        => user is null ? null : new UserIdentity
        {
            Id = user.Id,
            Mail = user.Mail,
            Profil = user.Profil,
            Role = user.Roles?.Cast<Domains.Enums.Role?>().FirstOrDefault()
        };

    /// <summary>
    /// The trimmed text, or null when there is none.
    /// </summary>
    public static string NormalizeOrDefault(this string value)
        => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
