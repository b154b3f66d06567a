/*
 * Contract for account sign-up, sign-in, verification, password and two-factor operations, each
 * answered as a ResponseType except GetUserAsync, which hands back the user entity itself.
 */
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;
using GarsaLia.Models;

namespace DataLayer.Repository.AuthRepo
{
    public interface IAuthRepository
    {
        Task<ResponseType> RegisterUser(User user);
        /// <summary>
        /// roles names the role names allowed through this call; otp is null on the first step of a
        /// two-factor login.
        /// </summary>
        Task<ResponseType> Login(string email, string password, int? otp, params string[] roles);
        Task<ResponseType> ResendEmail(string email);
        Task<ResponseType> Me(Guid userId);
        Task<ResponseType> ResetPassword(string email);
        Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto);
        Task<ResponseType> VerifyAccount(Guid userId);
        Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId);
        Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId);
        Task<ResponseType> SetNewProfile(Guid userId);
        Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId);
        Task<ResponseType> GenerateTwoFactorOtp(Guid userId, string type);
        /// <summary>
        /// enable picks whether a correct code turns two-factor on or off.
        /// </summary>
        Task<ResponseType> VerifyTwoFactorOtp(Guid userId, int otp, string type, bool enable = true);
        Task<User> GetUserAsync(Guid userId);
    }
}
