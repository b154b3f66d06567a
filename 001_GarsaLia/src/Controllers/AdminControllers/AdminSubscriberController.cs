/*
 * Lets admin and adminstaff callers list, add, delete and update subscribers, including their
 * status, package and profile. Each request is forwarded to the admin subscriber service, and the
 * response uses the status code the service result carries. Listing and deletion pass the caller's
 * id, taken from the NameIdentifier claim. The other actions work only from the ids and DTOs in
 * the request.
 */
using BusinessLayer.Services.AdminServices.AdminSubscriberServices;
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.Utils;
using GarsaLia.Configurations;
using GarsaLia.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using User = GarsaLia.Models.User;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles= "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/subscriber")]
    public class AdminSubscriberController : ControllerBase
    {
        #region Constructor

        private readonly ILogger<AdminAuthController> _logger;
        private readonly IConfiguration _config;
        private readonly IAdminSubscriberService _adminSubscriberService;


        public AdminSubscriberController(
            ILogger<AdminAuthController> logger, 
            IConfiguration config, 
            IAdminSubscriberService adminSubscriberService)
        {
            _logger = logger;
            _config = config;
            _adminSubscriberService = adminSubscriberService;
        }
        #endregion
        #region Get all subscriber
        [HttpGet]
        public async Task<dynamic> GetAllSubscriber(int pageNo = 0, int pageSize = 10, string? firstName = null, string? lastName = null, string? phone = null, string? email = null, UserStatuses? status = null)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminSubscriberService.GetAllSubscribers(userId,pageNo, pageSize, firstName, lastName, phone, email, status);
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Delete subscriber
        [HttpDelete]
        public async Task<dynamic> DeleteSubscriber([Required] Guid subscriberId,[Required] string password)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            var result = await _adminSubscriberService.DeleteSubscriber(subscriberId,password,userId);
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Add subscriber
        [HttpPost]
        public async Task<dynamic> AddSubscriber(AddSubscriberDto addSubscriberDto)
        {
            var result = await _adminSubscriberService.AddSubscriber(addSubscriberDto);
            return StatusCode(result.StatusCode, result);
        }

        #endregion
        #region Update subscriber status
        /// <summary>
        /// Here userId is bound from the request and names the subscriber to change; it is not the
        /// caller's claim id.
        /// </summary>
        [HttpPut("update-subscriber-status")]
        public async Task<dynamic> UpdateSubscriberStatus([Required] UserStatuses userStatus, [Required] Guid userId)
        {
            // Only Approved and DeActive are accepted. Any other UserStatuses value skips the
            // service and returns a locally built 409 with the title "Invalid status".
            if (userStatus.Equals(UserStatuses.Approved) || userStatus.Equals(UserStatuses.DeActive))
            {
                var result = await _adminSubscriberService.UpdateSubscriberStatus(userStatus,userId);
                return StatusCode(result.StatusCode, result);
            }
            else
            {
                return StatusCode(409,new ResponseType { StatusCode = 409, Title = "Invalid status"});
            }
        }
        #endregion
        #region Update subscriber payment status
        [HttpPut("update-subscriber-package")]
        public async Task<dynamic> UpdateSubscriberPackage([Required] string type, [Required] int days, [Required] Guid userId)
        {
            var result = await _adminSubscriberService.UpdateSubscriberPackage(type, days, userId);
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Update subscriber profile
        [HttpPut]
        public async Task<dynamic> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId)
        {
            var result = await _adminSubscriberService.UpdateSubscriberProfile(updateSubscriberDto, userId);
            return StatusCode(result.StatusCode, result);

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Same claim lookup as the staff controller: a missing NameIdentifier claim, or one that
        /// is not a Guid, yields Guid.Empty.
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
