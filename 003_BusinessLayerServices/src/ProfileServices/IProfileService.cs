/*
 * Declares the profile operations for a signed-in user: reading and updating the profile, changing
 * the password, first-time profile setup, and two-factor codes by email or phone. Each method
 * takes the user's Guid and answers a ResponseType.
 */
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.ProfileServices
{
    public interface IProfileService
    {
        Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId);
        Task<ResponseType> GetUser(Guid userId);
        Task<ResponseType> GenerateTwoFactorEmailOtp(Guid userId);
        Task<ResponseType> DisableTwoFactorEmailOtp(Guid userId);
        /// <summary>
        /// Checks a code sent by DisableTwoFactorEmailOtp; phone has no such disable pair.
        /// </summary>
        Task<ResponseType> ConfirmDisableTwoFactorEmailOtp(Guid userId, int otp);
        Task<ResponseType> GenerateTwoFactorPhoneOtp(Guid userId);
        Task<ResponseType> VerifyTwoFactorEmailOtp(Guid userId, int otp);
        Task<ResponseType> VerifyTwoFactorPhoneOtp(Guid userId, int otp);
        Task<ResponseType> SetNewProfile(Guid userId);
        Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId);
        Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId);
    }
}
