/*
 * Handles staff accounts under api/staff: adding, listing, updating and deleting staff, plus
 * resending an email to a user. ResendEmail calls the staff repository directly, and every other
 * action goes through the staff service. AddStaff, ViewStaff and DeleteStaff pass the caller id
 * read from the NameIdentifier claim. Each action returns the callee's ResponseType with that
 * response's own status code.
 */
using System.Security.Claims;
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.StaffServices;
using DataLayer.Dtos.StaffDto;
using DataLayer.Repository.StaffRepo;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/staff")]
    public class StaffController : ControllerBase
    {
        private readonly IStaffService _staffService;
        /// <summary>
        /// Only ResendEmail uses this, and it bypasses the service layer.
        /// </summary>
        private readonly IStaffRepository _staffRepository;
        /// <summary>
        /// A new instance is created with each controller instance.
        /// </summary>
        private readonly ApiResponse _apiResponse = new ApiResponse();

        public StaffController(IStaffService staffService, IStaffRepository staffRepository)
        {
            _staffService = staffService;
            _staffRepository = staffRepository;
        }

        [HttpPost]
        public async Task<dynamic> AddStaff(AddStaffDto addStaffDto)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _staffService.AddStaff(addStaffDto, userId);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// The target userId is bound from the request rather than read from the caller's claims.
        /// </summary>
        [HttpPost("resend-email")]
        public async Task<dynamic> ResendEmail(Guid userId)
        {
            ResponseType response = await _staffRepository.ResendEmail(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        public async Task<dynamic> ViewStaff(int pageNo = 0, int pageSize = 5, string? name = null,
            string? email = null, string? phone = null)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _staffService.ViewStaff(pageNo, pageSize, userId, name, email, phone);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// staffId comes from the route and password from the query. Both go to the service
        /// together with the caller id.
        /// </summary>
        [HttpDelete("{staffId}")]
        public async Task<dynamic> DeleteStaff([FromRoute] Guid staffId, string password)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _staffService.DeleteStaff(staffId, password, userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPut]
        public async Task<dynamic> UpdateStaff(UpdateStaffDto updateStaffDto)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _staffService.UpdateStaff(updateStaffDto);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// Returns Guid.Empty if the NameIdentifier claim is missing or its value does not parse as
        /// a GUID.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userIdClaim =
                identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out Guid userId))
            {
                return userId;
            }

            return Guid.Empty;
        }
    }
}
