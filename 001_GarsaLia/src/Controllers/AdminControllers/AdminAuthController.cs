/*
 * Exposes the admin authentication endpoints under api/admin/auth: login, fetching the current
 * user, logout, and a two-step password reset where the user first requests an OTP by email and
 * then verifies it while setting the new password. Most actions hand their DTO straight to the
 * admin auth service and use the result's StatusCode as the HTTP status. The role-protected
 * actions read the caller's user id from the NameIdentifier claim. Logout does not call the
 * service; it writes the raw bearer token into the distributed cache.
 */
using BusinessLayer.Services.AdminServices.AdminAuthServices;
using DataLayer.Dtos.AdminDtos.AuthDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;
using DataLayer.Utils.TokenClaims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using System.Security.Claims;
using System.Text;

namespace GarsaLia.Controllers.AdminControllers
{
    /// <summary>
    /// The class carries no [Authorize], so login and both password-reset actions can be called
    /// without a token; only Me and Logout add role checks.
    /// </summary>
    [ApiController]
    [Route("api/admin/auth")]
    public class AdminAuthController : ControllerBase
    {
        private readonly ILogger<AdminAuthController> _logger;
        private readonly IConfiguration _config;
        private readonly IAdminAuthService _adminAuthService;
        private readonly IJwtToken _jwtToken;
        public AdminAuthController(ILogger<AdminAuthController> logger, IConfiguration config,
            IAdminAuthService adminAuthService, IJwtToken jwtToken)
        {
            _logger = logger;
            _config = config;
            _adminAuthService = adminAuthService;
            _jwtToken = jwtToken;
        }

        [HttpPost("login")]
        public async Task<object> Login(AdminLoginDto adminLoginDto)
        {
            var res = await _adminAuthService.Login(adminLoginDto);
            return StatusCode(res.StatusCode, res);
        }

        [Authorize(Roles = "admin,adminstaff")]
        [HttpGet("me")]
        public async Task<object> Me()
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminAuthService.Me(userId);
            // Only a successful result gets its Title replaced; any other status keeps the Title
            // the service set.
            if (res.StatusCode == 200)
            {
                res.Title = "User details fetched successfully";
            }
            return StatusCode(res.StatusCode, res);
        }

        [Authorize(Roles = "admin,adminstaff")]
        [HttpPost("logout")]
        public object Logout()
        {
            // Replace removes every occurrence of the prefix, not just a leading one, and a header
            // without the prefix is used whole as the token.
            var token = HttpContext.Request.Headers["Authorization"].ToString().Replace("Bearer ", "");

            var cacheOptions = new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30)
            };
            var byteData = Encoding.UTF8.GetBytes(token);
            var cacheStore = HttpContext.RequestServices.GetRequiredService<IDistributedCache>();
            // The token string is both the cache key and the stored value, and the entry expires
            // 30 minutes after this call; this action never reads it back.
            cacheStore.Set(token, byteData, cacheOptions);

            var res = new ResponseType
            {
                StatusCode = 200,
                Title = "Logout successfull."
            };
            return StatusCode(res.StatusCode, res);
        }
        /// <summary>
        /// Expects a non-null identity; returns Guid.Empty when the NameIdentifier claim is absent
        /// or is not a valid Guid, so the service receives an empty id rather than an exception.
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

        [HttpPost("send-otp-email")]
        public async Task<object> ResetPassword(ResetEmailDto resetEmailDto) // This function is used to generate the OTP
        {
            var res = await _adminAuthService.ResetPassword(resetEmailDto.Email);
            return StatusCode(res.StatusCode, res);
        }

        [HttpPost("verify-and-reset-password")]

        public async Task<object> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto)
        {
            var res = await _adminAuthService.VerifyResetPasswordOtp(resetPasswordDto);
            return StatusCode(res.StatusCode, res);

        }
    }
}
