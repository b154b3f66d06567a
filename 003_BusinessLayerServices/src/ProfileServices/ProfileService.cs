/*
 * Implements IProfileService by passing each call straight to IAuthRepository. The only thing it
 * adds is the choice of repository method and, for the two-factor calls, the channel string
 * "email" or "phone". Generating a code and checking it are separate calls. A Generate or Disable
 * method sends the code that a later Verify or Confirm call compares, and verifying before any
 * code exists is refused in the tests. The service holds no state beyond the injected repository.
 */
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.ProfileServices
{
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
            // Makes the same email code request as GenerateTwoFactorEmailOtp; it becomes a disable
            // step only because the code is then checked through ConfirmDisableTwoFactorEmailOtp.
            return await _authRepository.GenerateTwoFactorOtp(userId, "email");
        }

        public async Task<ResponseType> ConfirmDisableTwoFactorEmailOtp(Guid userId, int otp)
        {
            // Passes false as the fourth argument, where the two Verify methods leave it at the
            // repository's default. The tests use this path in the flow that turns email
            // two-factor off.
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
