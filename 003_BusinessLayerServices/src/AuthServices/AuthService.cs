/*
 * Account authentication for firm users, each call passing through to the auth repository.
 * Registration, login, e-mail resend, the current-user lookup, password reset with OTP check, and
 * account verification each map to one repository call. Login is the only method that reshapes its
 * input: it unpacks the DTO and adds two fixed strings.
 */
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.AdminDtos.AuthDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;
using GarsaLia.Models;

namespace BusinessLayer.Services.AuthServices
{
    public class AuthService : IAuthservice
    {
        private readonly IAuthRepository _authRepository;

        public AuthService(IAuthRepository authRepository)
        {
            _authRepository = authRepository;
        }

        public async Task<ResponseType> RegisterUser(User user)
        {
            return await _authRepository.RegisterUser(user);
        }

        public async Task<ResponseType> Login(LoginUserDto loginUserDto)
        {
            // The DTO is split into email, password and OTP. The fixed values "organization" and
            // "staff" are passed as the last two arguments, so this login always sends those two
            // to the repository.
            return await _authRepository.Login(loginUserDto.Email, loginUserDto.Password, loginUserDto.Otp, "organization", "staff");
        }

        public async Task<ResponseType> ResendEmail(ResendEmailDto resendEmailDto)
        {
            return await _authRepository.ResendEmail(resendEmailDto.Email);
        }

        public async Task<ResponseType> Me(Guid userId)
        {
            return await _authRepository.Me(userId);
        }

        public async Task<ResponseType> ResetPassword(string email)
        {
            return await _authRepository.ResetPassword(email);
        }

        public async Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto)
        {
            return await _authRepository.VerifyResetPasswordOtp(resetPasswordDto);
        }

        public async Task<ResponseType> VerifyAccount(Guid userId)
        {
            return await _authRepository.VerifyAccount(userId);
        }
    }
}
