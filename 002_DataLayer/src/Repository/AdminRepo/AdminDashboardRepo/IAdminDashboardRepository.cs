/*
 * Admin dashboard queries filtered by optional type, date range and organization. The stats call
 * is async and wrapped, while the file counts come back directly.
 */
using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.Utils;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public interface IAdminDashboardRepository
    {
        Task<ResponseType> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null);
        GlobalDashboardDto GetFilesCountStats(string? type, DateTime? from, DateTime? to, Guid? organization);
    }
}
