/*
 * Declares the admin account calls: login, current user, and a password reset started by email and
 * finished by verifying a code.
 */
using DataLayer.Dtos.AdminDtos.AuthDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminAuthServices
{
    public interface IAdminAuthService
    {
        Task<ResponseType> Login(AdminLoginDto adminLoginDto);
        Task<ResponseType> Me(Guid userId);
        Task<ResponseType> ResetPassword(string email);
        Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto);
    }
}
