/*
 * Forwards the admin payments list, paged and filtered by name, email, package and an optional
 * date range, to the billing repository.
 */
using DataLayer.Repository.BillingRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminPaymentsServices
{
    public class AdminPaymentsService : IAdminPaymentsService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminPaymentsService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate)
        {
            // Every filter goes through unchanged, and null filters are left for the repository to
            // handle.
            return await _billingRepository.ViewAllPayments(pageNo, pageSize, name, email, package, startDate, endDate);
        }
    }
}
