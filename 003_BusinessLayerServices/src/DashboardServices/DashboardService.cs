/*
 * Dashboard file counts, scoped to the account the caller belongs to.
 */
using DataLayer.Repository.AdminRepo.AdminDashboardRepo;
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.DashboardServices
{
    /// <summary>
    /// The caller's own file counts, with the admin dashboard's counting.
    /// </summary>
    public class DashboardService : IDashboardService
    {
        private readonly IAdminDashboardRepository _adminDashboardRepository;
        private readonly IAuthRepository _authRepository;

        public DashboardService(IAdminDashboardRepository adminDashboardRepository, IAuthRepository authRepository)
        {
            _adminDashboardRepository = adminDashboardRepository;
            _authRepository = authRepository;
        }

        public async Task<ResponseType> DashboardStats(string? type, DateTime? from, DateTime? to, Guid userId)
        {
            // The user is loaded first because the count's owner id comes from their record.
            var user = await _authRepository.GetUserAsync(userId);
            // A user with a ParentId is counted under the parent, so staff see their firm's
            // totals. A user with none is counted under their own Id. GetFilesCountStats is called
            // without await.
            var counts = _adminDashboardRepository.GetFilesCountStats(type, from, to, user.ParentId ?? user.Id);
            // Always 200 with the counts as data; errors inside the count are not mapped to
            // another status.
            return new ResponseType { StatusCode = 200, Title = "Data found.", Data = counts };
        }
    }
}
