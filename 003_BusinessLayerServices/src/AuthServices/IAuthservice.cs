/*
 * Auth operations for firm users: register, login, resend e-mail, current user, password reset and
 * account verification.
 */
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;
using GarsaLia.Models;

namespace BusinessLayer.Services.AuthServices
{
    public interface IAuthservice
    {
        Task<ResponseType> RegisterUser(User user);
        Task<ResponseType> Login(LoginUserDto loginUserDto);
        Task<ResponseType> ResendEmail(ResendEmailDto resendEmailDto);
        Task<ResponseType> Me(Guid userId);
        Task<ResponseType> ResetPassword(string email);
        Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto);
        Task<ResponseType> VerifyAccount(Guid userId);
    }
}
