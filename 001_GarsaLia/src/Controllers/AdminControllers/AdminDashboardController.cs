/*
 * Serves admin dashboard statistics by passing the optional type, date range and organization
 * filters straight to the dashboard repository, with no service layer in between, and returning
 * its StatusCode as the HTTP status.
 */
using DataLayer.Repository.AdminRepo.AdminDashboardRepo;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/dashboard")]
    public class AdminDashboardController : ControllerBase
    {
        private readonly IAdminDashboardRepository _adminDashboardRepository;
        public AdminDashboardController(IAdminDashboardRepository adminDashboardRepository)
        {
            _adminDashboardRepository = adminDashboardRepository;
        }
            
        /// <summary>
        /// Every filter is optional; an omitted query parameter arrives as null and is passed
        /// through unchanged.
        /// </summary>
        [HttpGet]
        public async Task<object> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null)
        {
            var res = await _adminDashboardRepository.DashboardStats(type, from, to, organization);
            return StatusCode(res.StatusCode, res);
        }
    }
}
