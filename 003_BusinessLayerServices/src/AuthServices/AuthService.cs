using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.AdminDtos.AuthDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Repository.AuthRepo;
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

namespace BusinessLayer.Services.ProfileServices
{
    public interface IProfileService
    {
        Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId);
        Task<ResponseType> GetUser(Guid userId);
        Task<ResponseType> GenerateTwoFactorEmailOtp(Guid userId);
        Task<ResponseType> DisableTwoFactorEmailOtp(Guid userId);
        Task<ResponseType> ConfirmDisableTwoFactorEmailOtp(Guid userId, int otp);
        Task<ResponseType> GenerateTwoFactorPhoneOtp(Guid userId);
        Task<ResponseType> VerifyTwoFactorEmailOtp(Guid userId, int otp);
        Task<ResponseType> VerifyTwoFactorPhoneOtp(Guid userId, int otp);
        Task<ResponseType> SetNewProfile(Guid userId);
        Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId);
        Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId);
    }

    public class ProfileService : IProfileService
    {
        private readonly IAuthRepository _authRepository;

        public ProfileService(IAuthRepository authRepository)
        {
            _authRepository = authRepository;
        }

        public async Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId)
        {
            return await _authRepository.UpdateProfile(updateUserDto, userId);
        }

        public async Task<ResponseType> GetUser(Guid userId)
        {
            return await _authRepository.Me(userId);
        }

        public async Task<ResponseType> GenerateTwoFactorEmailOtp(Guid userId)
        {
            return await _authRepository.GenerateTwoFactorOtp(userId, "email");
        }

        public async Task<ResponseType> DisableTwoFactorEmailOtp(Guid userId)
        {
            return await _authRepository.GenerateTwoFactorOtp(userId, "email");
        }

        public async Task<ResponseType> ConfirmDisableTwoFactorEmailOtp(Guid userId, int otp)
        {
            return await _authRepository.VerifyTwoFactorOtp(userId, otp, "email", false);
        }

        public async Task<ResponseType> GenerateTwoFactorPhoneOtp(Guid userId)
        {
            return await _authRepository.GenerateTwoFactorOtp(userId, "phone");
        }

        public async Task<ResponseType> VerifyTwoFactorEmailOtp(Guid userId, int otp)
        {
            return await _authRepository.VerifyTwoFactorOtp(userId, otp, "email");
        }

        public async Task<ResponseType> VerifyTwoFactorPhoneOtp(Guid userId, int otp)
        {
            return await _authRepository.VerifyTwoFactorOtp(userId, otp, "phone");
        }

        public async Task<ResponseType> SetNewProfile(Guid userId)
        {
            return await _authRepository.SetNewProfile(userId);
        }

        public async Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId)
        {
            return await _authRepository.SetNewProfile(setNewProfileDto, userId);
        }

        public async Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId)
        {
            return await _authRepository.ChangePassword(changePasswordDto, userId);
        }
    }
}

namespace BusinessLayer.Services.AdminServices.AdminAuthServices
{
    public interface IAdminAuthService
    {
        Task<ResponseType> Login(AdminLoginDto adminLoginDto);
        Task<ResponseType> Me(Guid userId);
        Task<ResponseType> ResetPassword(string email);
        Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto);
    }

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
    }
}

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

    public class AdminProfileService : BusinessLayer.Services.ProfileServices.ProfileService, IAdminProfileService
    {
        private readonly IAuthRepository _authRepository;

        public AdminProfileService(IAuthRepository authRepository) : base(authRepository)
        {
            _authRepository = authRepository;
        }

        public async Task<ResponseType> GenerateTwoFactorOtp(Guid userId, string type)
        {
            return await _authRepository.GenerateTwoFactorOtp(userId, type);
        }

        public async Task<ResponseType> VerifyTwoFactorOtp(Guid userId, int otp, string type)
        {
            return await _authRepository.VerifyTwoFactorOtp(userId, otp, type);
        }
    }
}
