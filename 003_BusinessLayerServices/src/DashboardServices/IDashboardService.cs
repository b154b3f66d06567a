/*
 * Dashboard counts filtered by type and date range.
 */
using DataLayer.Utils;

namespace BusinessLayer.Services.DashboardServices
{
    public interface IDashboardService
    {
        Task<ResponseType> DashboardStats(string? type, DateTime? from, DateTime? to, Guid userId);
    }
}
