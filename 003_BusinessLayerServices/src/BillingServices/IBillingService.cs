/*
 * Billing operations: package list, plan choice with cancellation, paged history and active
 * billing.
 */
using DataLayer.Dtos.BillingDtos;
using DataLayer.Utils;

namespace BusinessLayer.Services.BillingServices
{
    public interface IBillingService
    {
        Task<ResponseType> ViewAllPackages(Guid userId);
        Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token);
        Task<ResponseType> BillingHistory(int pageNo, int pageSize);
        Task<ResponseType> ActiveBilling();
    }
}
