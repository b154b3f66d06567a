/*
 * Exposes staff management on one route for callers in the admin or adminstaff role. Each action
 * reads the caller's id from the NameIdentifier claim and calls the admin staff service. It then
 * answers with the status code carried by the service result, sending the whole result as the
 * body.
 */
using BusinessLayer.Services.AdminServices.AdminStaffServices;
using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace GarsaLia.Controllers.AdminControllers
{
    /// <summary>
    /// The HTTP verb alone (POST, DELETE, PUT, GET) picks the action, since all four share the
    /// api/admin/staff route with no sub-path.
    /// </summary>
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/staff")]
    public class AdminStaffController : ControllerBase
    {
        #region Constructor

        private readonly IAdminStaffService _adminStaffService;

        public AdminStaffController(IAdminStaffService adminStaffService)
        {
            _adminStaffService = adminStaffService;
        }
        #endregion
        #region Add staff
        [HttpPost]
        public async Task<dynamic> AddStaff(AddStaffDto addStaffDto)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminStaffService.AddStaff(addStaffDto, userId);
            // The HTTP status comes from the service result, so the service decides the success
            // and failure codes the client sees.
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Delete staff
        [HttpDelete]
        public async Task<dynamic> DeleteStaff([Required]Guid staffId,[Required] string password)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminStaffService.DeleteStaff(staffId,password,userId);
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Update staff
        [HttpPut]
        public async Task<dynamic> UpdateStaff(UpdateStaffDto updateStaffDto)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminStaffService.UpdateStaff(updateStaffDto);
            return StatusCode(result.StatusCode, result);

        }
        #endregion
        #region View all staff
        [HttpGet]
        public async Task<dynamic> ViewAllStaff(int pageNo = 0, int pageSize = 5, string? name = null,string? email = null,string? phone = null)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminStaffService.ViewAllStaff(pageNo, pageSize, userId, name, email, phone);
            return StatusCode(result.StatusCode, result);

        }
        #endregion
        #region Private methods
        /// <summary>
        /// Returns Guid.Empty when the claim is absent or not a Guid; for example, a claim value of
        /// "abc" fails TryParse, so the service receives an empty id and no error is raised here.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity? identity)
        {
            Claim nameIdentifierClaim = identity.FindFirst(ClaimTypes.NameIdentifier);

            Guid userId;
            if (nameIdentifierClaim != null && Guid.TryParse(nameIdentifierClaim.Value, out userId))
            {
                return userId;
            }
            else
            {
                return Guid.Empty;
            }
        }
        #endregion


    }
}
