/*
 * Declares the admin profile calls: reading and updating the user, generating and checking
 * two-factor codes by type, changing the password, and two SetNewProfile overloads, one taking
 * only the user id and one taking profile data.
 */
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminProfileServices
{
    public interface IAdminProfileService
    {
        Task<ResponseType> GetUser(Guid userId);
        Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId);
        Task<ResponseType> GenerateTwoFactorOtp(Guid userId, string type);
        Task<ResponseType> VerifyTwoFactorOtp(Guid userId, int otp, string type);
        Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId);
        Task<ResponseType> SetNewProfile(Guid userId);
        Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId);
    }
}
