/*
 * Declares the admin payments listing with paging and optional filters.
 */
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminPaymentsServices
{
    public interface IAdminPaymentsService
    {
        Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate);
    }
}
