/*
 * Billing for subscribers: packages, choosing a plan, billing history and the active billing
 * record. Each method forwards its arguments to the billing repository and returns the
 * repository's ResponseType unchanged.
 */
using DataLayer.Dtos.BillingDtos;
using DataLayer.Repository.BillingRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.BillingServices
{
    public class BillingService : IBillingService
    {
        private readonly IBillingRepository _billingRepository;

        public BillingService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPackages(Guid userId)
        {
            return await _billingRepository.ViewAllPackages(userId);
        }

        /// <summary>
        /// The cancellation token is passed through so the repository's plan change can be
        /// cancelled by the caller.
        /// </summary>
        public async Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token)
        {
            return await _billingRepository.ChoosePlan(subscribePlanDto, userId, token);
        }

        /// <summary>
        /// Takes no user id, so any scoping of the history to one account is left to the
        /// repository.
        /// </summary>
        public async Task<ResponseType> BillingHistory(int pageNo, int pageSize)
        {
            return await _billingRepository.BillingHistory(pageNo, pageSize);
        }

        public async Task<ResponseType> ActiveBilling()
        {
            return await _billingRepository.ActiveBilling();
        }
    }
}
