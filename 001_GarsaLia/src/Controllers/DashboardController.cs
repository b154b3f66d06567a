/*
 * Serves dashboard statistics under api/dashboard for the organization and staff roles. The single
 * action takes optional type, from and to filters and the caller's id from the NameIdentifier
 * claim. It forwards them to the dashboard service and returns the result with the result's own
 * status code.
 */
using BusinessLayer.Services.DashboardServices;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;

namespace GarsaLia.Controllers
{

    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/dashboard")]
    public class DashboardController : ControllerBase
    {
        private readonly IDashboardService _dashboardService;

        public DashboardController(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        [HttpGet]

        public async Task<object> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null)
        {

            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _dashboardService.DashboardStats(type, from, to, UserId);
            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Guid.Empty is returned when the NameIdentifier claim is missing or is not a GUID.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userIdClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out var userId))
            {
                return userId;
            }
            return Guid.Empty;
        }
    }
}
