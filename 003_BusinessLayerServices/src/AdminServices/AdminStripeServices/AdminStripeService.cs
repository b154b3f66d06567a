/*
 * Passes the single stored set of Stripe settings between admins and the billing repository, which
 * does all the work.
 */
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using DataLayer.Repository.BillingRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminStripeServices
{
    public class AdminStripeService : IAdminStripeService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminStripeService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        /// <summary>
        /// One call both creates and overwrites, so callers need not check whether settings exist
        /// first.
        /// </summary>
        public async Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto)
        {
            return await _billingRepository.CreateOrUpdateSettings(stripeSettingsDto);
        }

        public async Task<ResponseType> GetSettings()
        {
            return await _billingRepository.GetSettings();
        }
    }
}
