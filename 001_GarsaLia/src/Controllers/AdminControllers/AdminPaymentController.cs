/*
 * Returns a filtered, paged list of payments for admin users; the controller only binds query
 * parameters and relays the service result, using its StatusCode as the HTTP status.
 */
using BusinessLayer.Services.AdminServices.AdminAuthServices;
using BusinessLayer.Services.AdminServices.AdminPaymentsServices;
using DataLayer.Utils.TokenClaims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using System.Security.Claims;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/payments")]
    public class AdminPaymentController : ControllerBase
    {
        private readonly IAdminPaymentsService _adminPaymentsService;
        public AdminPaymentController(IAdminPaymentsService adminPaymentsService)
        {
            _adminPaymentsService = adminPaymentsService;
        }

        /// <summary>
        /// With no query string the service gets pageNo 0, pageSize 5 and null for the name, email,
        /// package and both date filters; none of these values is range-checked here.
        /// </summary>
        [HttpGet]
        public async Task<object> ViewAllPayments(int pageNo = 0, int pageSize = 5, string? name = null, string? email = null, string? package = null, DateTime? startDate = null, DateTime? endDate = null)
        { 
            var res = await _adminPaymentsService.ViewAllPayments(pageNo, pageSize, name, email, package, startDate, endDate);
            return StatusCode(res.StatusCode, res);
        }
    }
}
