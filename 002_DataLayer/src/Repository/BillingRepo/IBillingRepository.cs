/*
 * Contract for packages, plan purchase, billing history, admin payment search and Stripe settings,
 * all answered as ResponseType.
 */
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using DataLayer.Dtos.AdminDtos.MembershipDto;
using DataLayer.Dtos.BillingDtos;
using DataLayer.Utils;

namespace DataLayer.Repository.BillingRepo
{
    public interface IBillingRepository
    {
        /// <summary>
        /// userId is optional; without it no package is flagged as current.
        /// </summary>
        Task<ResponseType> ViewAllPackages(Guid? userId);
        Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDtos);
        /// <summary>
        /// The token is passed on to the Stripe calls.
        /// </summary>
        Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token);
        Task<ResponseType> BillingHistory(int pageNo, int pageSize);
        Task<ResponseType> ActiveBilling();
        Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate);
        Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto);
        Task<ResponseType> GetSettings();
    }
}
