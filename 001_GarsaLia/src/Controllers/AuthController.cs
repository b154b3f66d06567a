/*
 * Exposes the authentication endpoints under api/auth: registration, login, e-mail resend,
 * current-user lookup, logout, password reset and account verification. Each action hands its
 * input to the auth service. It turns the StatusCode of the service's result into the HTTP status
 * and sends the whole result as the body. Actions that need the caller read its id from the
 * NameIdentifier claim through GetUserIdFromClaimsIdentity. Logout is the exception: it writes the
 * bearer token into the distributed cache instead of calling the service.
 */
using AutoMapper;
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using System.Security.Claims;
using System.Text;

namespace GarsaLia.Controllers
{
    [ApiController]
    [Route("api/auth")]
    public class AuthController : ControllerBase
    {
        private readonly IAuthservice _authservice;
        private readonly IMapper _mapper;
        private readonly ILogger<AuthController> _logger;
        /// <summary>
        /// Shared response builder created with each controller instance; only Logout uses it here.
        /// </summary>
        private readonly ApiResponse _apiResponse = new ApiResponse();

        public AuthController(ILogger<AuthController> logger, IAuthservice authservice, IMapper mapper)
        {
            _authservice = authservice;
            _mapper = mapper;
            _logger = logger;
        }

        [HttpPost("register-user")]
        public async Task<object> RegisterUser(RegisterUserDto registerUserDto)
        {
            // A failed model validation returns a bare 400 with no body, so neither the mapper nor
            // the service is reached.
            if(!ModelState.IsValid)
            {
                return BadRequest();
            }
            // The DTO is mapped to Models.User first, so the service receives the mapped user
            // rather than the raw DTO.
            var user = _mapper.Map<Models.User>(registerUserDto);
            var result = await _authservice.RegisterUser(user);

            // The service chooses the status: a result with StatusCode 409 goes out as HTTP 409
            // with the result as its body.
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("login")]
        public async Task<object> Login(LoginUserDto loginUserDto)
        {
            // Any exception from validation or the service is caught below and becomes a 500 whose
            // Title is the exception message, so the client still gets a ResponseType body.
            try
			{
                if (!ModelState.IsValid)
                {
                    return BadRequest();
                }

                var result = await _authservice.Login(loginUserDto);
                return StatusCode(result.StatusCode, result);
			}
            catch(Exception ex)
			{
                _logger.LogError(ex.Message);
                
                var errRes = new ResponseType();
                errRes.StatusCode = 500;
                errRes.Title = ex.Message;

                return StatusCode(errRes.StatusCode, errRes);
			}  
         
        }
        [HttpPost("resend-email")]
        public async Task<object> ResendEmail(ResendEmailDto resendEmailDto)
        {
            var result = await _authservice.ResendEmail(resendEmailDto);
            return StatusCode(result.StatusCode, result);
        }

        [Authorize(Roles = "organization,staff")]
        [HttpGet("me")]
        public async Task<object> Me()
        {
            // If the claim is absent or not a GUID, Guid.Empty is passed on and the service
            // decides how to handle it.
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _authservice.Me(UserId);
            return StatusCode(result.StatusCode, result);
        }

        [Authorize]
        [HttpPost("logout")]
        public object Logout()
        {
            // The token is the Authorization header with every "Bearer " substring removed.
            string token = HttpContext.Request.Headers["Authorization"].ToString().Replace("Bearer ", "");

            // The entry lives 30 minutes from logout. The token is its key, and the token's UTF-8
            // bytes are its value.
            DistributedCacheEntryOptions options = new DistributedCacheEntryOptions();
            options.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30);

            byte[] encoded = Encoding.UTF8.GetBytes(token);

            // The cache is resolved from the request's service provider rather than injected
            // through the constructor.
            IDistributedCache cache = HttpContext.RequestServices.GetRequiredService<IDistributedCache>();
            cache.Set(token, encoded, options);

            // Unlike the other actions, this one always answers 200 through the shared ApiResponse
            // builder.
            var res = _apiResponse.response("Logout Successfull", null);
            return Ok(res);
        }

        [HttpPost("send-otp-email")]
        public async Task<object> ResetPassword(ResetEmailDto resetEmailDto)
        {
            // Only the e-mail string leaves the DTO; this route pairs with
            // verify-and-reset-password below.
            var result = await _authservice.ResetPassword(resetEmailDto.Email);

            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("verify-and-reset-password")]
        public async Task<object> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto)
        {
            // The DTO passes through unchanged, so any verification and the password change happen
            // inside the service.
            var result = await _authservice.VerifyResetPasswordOtp(resetPasswordDto);

            return StatusCode(result.StatusCode, result);
        }

        [Authorize]
        [HttpPost("VerifyAccount")]
        public async Task<object> VerifyAccount()
        {
            // Any authenticated user reaches this action, unlike Me, which is limited to the
            // organization and staff roles.
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _authservice.VerifyAccount(UserId);
            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Returns the GUID in the first NameIdentifier claim, or Guid.Empty when that claim is
        /// missing or does not parse; a claim value of "abc" yields Guid.Empty. The billing, cover
        /// template and dashboard controllers carry the same helper.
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
