/*
 * Extends the shared profile service with two-factor code generation and verification, both
 * forwarded to the same auth repository that the base class receives.
 */
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminProfileServices
{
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

        /// <summary>
        /// The code and its type are passed on unchanged, and the repository decides whether they
        /// match.
        /// </summary>
        public async Task<ResponseType> VerifyTwoFactorOtp(Guid userId, int otp, string type)
        {
            return await _authRepository.VerifyTwoFactorOtp(userId, otp, type);
        }
    }
}
