/*
 * Hands admin-side login, current-user lookup and password reset straight to the auth repository.
 * The only thing this layer adds is the pair of system role names given to the login call.
 */
using DataLayer.Dtos.AdminDtos.AuthDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminAuthServices
{
    /// <summary>
    /// The user side's account work; only admin and adminstaff accounts may log in here.
    /// </summary>
    public class AdminAuthService : IAdminAuthService
    {
        private readonly IAuthRepository _authRepository;

        public AdminAuthService(IAuthRepository authRepository)
        {
            _authRepository = authRepository;
        }

        public async Task<ResponseType> Login(AdminLoginDto adminLoginDto)
        {
            return await _authRepository.Login(adminLoginDto.Email, adminLoginDto.Password, adminLoginDto.Otp, "admin", "adminstaff");
        }

        public async Task<ResponseType> Me(Guid userId)
        {
            // Returns whatever the repository gives for the id; no role check is made in this
            // layer.
            return await _authRepository.Me(userId);
        }

        public async Task<ResponseType> ResetPassword(string email)
        {
            // The reset request carries only an email, with no caller id.
            return await _authRepository.ResetPassword(email);
        }

        public async Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto)
        {
            // The DTO goes through unchanged, and the repository alone decides whether the code is
            // accepted.
            return await _authRepository.VerifyResetPasswordOtp(resetPasswordDto);
        }
    }
}
