/*
 * Gives an authenticated admin or admin staff user access to their own profile: reading and
 * updating it, changing the password, generating and verifying two-factor OTPs, and a GET and PUT
 * pair on set-new-profile. Each action first resolves the caller's id from the NameIdentifier
 * claim and then passes it, with any input, to the admin profile service, so the user id always
 * comes from the token rather than from the request. The service result's StatusCode becomes the
 * HTTP status.
 */
using BusinessLayer.Services.AdminServices.AdminAuthServices;
using BusinessLayer.Services.AdminServices.AdminPaymentsServices;
using BusinessLayer.Services.AdminServices.AdminProfileServices;
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils.TokenClaims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/profile")]
    public class AdminProfileController : ControllerBase
    {
        private readonly ILogger<AdminAuthController> _logger;
        private readonly IConfiguration _config;
      
        private readonly IAdminProfileService _adminProfileService;
        public AdminProfileController(ILogger<AdminAuthController> logger, IConfiguration config, IAdminProfileService adminProfileService)
        {
            _logger = logger;
            _config = config;
            _adminProfileService = adminProfileService;
        }

        [HttpGet]
        public async Task<object> GetUser()
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.GetUser(userId);
            return StatusCode(res.StatusCode, res);
        }

        [HttpPut]
        public async Task<object> UpdateProfile(UpdateUserDto updateUserDto)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.UpdateProfile(updateUserDto, userId);
            return StatusCode(res.StatusCode, res);
        }
        /// <summary>
        /// type is a simple string and is bound from the query string; because of [Required] and
        /// the ApiController attribute, a missing value returns 400 before the service is called.
        /// </summary>
        [HttpPost("generate-two-factor-otp")]
        public async Task<object> GenerateTwoFactorOtp([Required] string type)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.GenerateTwoFactorOtp(userId,type);
            return StatusCode(res.StatusCode, res);
        }

        
        /// <summary>
        /// Both values come from the query string; otpCode is an int, so a non-numeric code fails
        /// model binding and the request is rejected with 400.
        /// </summary>
        [HttpPost("verify-two-factor-otp")]
        public async Task<object> VerifyTwoFactorOtp([Required] int otpCode,[Required] string type)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.VerifyTwoFactorOtp(userId, otpCode,type);
            return StatusCode(res.StatusCode, res);
        }

        [HttpPut("change-password")]
        public async Task<object> ChangePassword(ChangePasswordDto changePasswordDto)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.ChangePassword(changePasswordDto, userId);
            return StatusCode(res.StatusCode, res);
        }
        /// <summary>
        /// Expects a non-null identity; falls back to Guid.Empty when the NameIdentifier claim is
        /// missing or not a Guid, leaving the service to handle an empty id.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userClaim != null && Guid.TryParse(userClaim.Value, out var userId))
            {
                return userId;
            }

            // Handle case where user ID claim is not found or cannot be parsed
            return Guid.Empty;
        }

        /// <summary>
        /// Shares its route with the PUT overload below, so the HTTP verb alone decides which
        /// SetNewProfile runs; this one sends only the caller's id.
        /// </summary>
        [HttpGet("set-new-profile")]
        public async Task<object> SetNewProfile()
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.SetNewProfile(userId);
            return StatusCode(res.StatusCode, res);
        }

        /// <summary>
        /// Sends the DTO together with the caller's id; the id is taken from the token's claim, not
        /// from the request body.
        /// </summary>
        [HttpPut("set-new-profile")]
        public async Task<object> SetNewProfile(SetNewProfileDto setNewProfileDto)
        { 
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminProfileService.SetNewProfile(setNewProfileDto,userId);
            return StatusCode(res.StatusCode, res);
        }
    }
}
