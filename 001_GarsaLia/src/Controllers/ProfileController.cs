/*
 * Serves the signed-in user's own profile under api/profile. It covers reading and updating the
 * profile, changing the password, setting a new profile, and the two-factor code endpoints for
 * email and phone. Every action reads the caller's id from the NameIdentifier claim through
 * GetUserIdFromClaimsIdentity. It passes that id, with any request data, to the profile service
 * and returns the service's ResponseType using its own status code. The actions that take an otp
 * first reject a zero value locally, so the service never sees it.
 */
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.ProfileServices;
using Microsoft.AspNetCore.Authorization;
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using DataLayer.Dtos.ProfileDto;
using System.Security.Claims;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/profile")]
    public class ProfileController : ControllerBase
    {
        /// <summary>
        /// Holds all of the profile and two-factor logic; the controller only extracts the user id
        /// and relays results.
        /// </summary>
        private readonly IProfileService _profileService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Builds the error bodies for the local otp checks. A new instance comes with each
        /// controller instance.
        /// </summary>
        private readonly ApiResponse _apiResponse = new ApiResponse();

        public ProfileController(IProfileService profileService, IMapper mapper)
        {
            _profileService = profileService;
            _mapper = mapper;
        }

        [HttpPut]
        public async Task<dynamic> UpdateProfile(UpdateUserDto updateUserDto)
        {
            // The helper turns this identity into the user id. It gives Guid.Empty when the claim
            // is missing or not a GUID, so in that case the service receives Guid.Empty rather
            // than an error.
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.UpdateProfile(updateUserDto, userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet]
        public async Task<dynamic> GetUser()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.GetUser(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("generate-two-factor-email-otp")]
        public async Task<dynamic> GenerateTwoFactorEmailOtp()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.GenerateTwoFactorEmailOtp(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("disable-two-factor-email-otp")]
        public async Task<dynamic> DisableTwoFactorEmailOtp()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.DisableTwoFactorEmailOtp(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("confirm-disable-two-factor-email-otp")]
        public async Task<dynamic> ConfirmDisableTwoFactorEmailOtp(int otp)
        {
            // An int query value left out of the request binds to 0. This one check therefore
            // rejects both a missing code and a zero code with a 400 before the service is called.
            // Negative values still pass through.
            if (otp == 0)
            {
                return BadRequest(_apiResponse.errorResponse("Otp cannot be null or 0"));
            }

            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            // Only reached with a nonzero code; whether it matches is decided by the service.
            ResponseType response =
                await _profileService.ConfirmDisableTwoFactorEmailOtp(userId, otp);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("generate-two-factor-phone-otp")]
        public async Task<dynamic> GenerateTwoFactorPhoneOtp()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.GenerateTwoFactorPhoneOtp(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("verify-two-factoe-email-otp")]
        public async Task<dynamic> VerifyTwoFactorEmailOtp(int otp)
        {
            // Uses the same guard as the confirm-disable action: a missing or zero code returns
            // 400 without touching the service.
            if (otp == 0)
            {
                return BadRequest(_apiResponse.errorResponse("Otp cannot be null or 0"));
            }

            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response =
                await _profileService.VerifyTwoFactorEmailOtp(userId, otp);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost("verify-two-factor-phone-otp")]
        public async Task<dynamic> VerifyTwoFactorPhoneOtp(int otp)
        {
            // Uses the same zero check as the email variant, and only the message text differs.
            if (otp == 0)
            {
                return BadRequest(_apiResponse.errorResponse("Otp Cannot Be Null or 0"));
            }

            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response =
                await _profileService.VerifyTwoFactorPhoneOtp(userId, otp);
            return StatusCode(response.StatusCode, response);
        }


        /// <summary>
        /// GET and PUT share the set-new-profile route and are told apart by verb. This GET passes
        /// only the user id, while the PUT below also passes the submitted DTO.
        /// </summary>
        [HttpGet("set-new-profile")]
        public async Task<dynamic> SetNewProfile()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.SetNewProfile(userId);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPut("set-new-profile")]
        public async Task<dynamic> SetNewProfile(
            SetNewProfileDto setNewProfileDto
            )
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _profileService.SetNewProfile(setNewProfileDto, userId);
            return StatusCode(response.StatusCode, response);
        }
        
        /// <summary>
        /// The DTO and the caller id go to the service unchanged; no checks are made in the
        /// controller.
        /// </summary>
        [HttpPut("change-password")]
        public async Task<dynamic> ChangePassword(ChangePasswordDto changePasswordDto)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            ResponseType response = await _profileService.ChangePassword(changePasswordDto, userId);
            return StatusCode(response.StatusCode, response);
        }

        
        /// <summary>
        /// Looks up the first NameIdentifier claim and parses it with Guid.TryParse. A missing
        /// claim and a value that is not a valid GUID both return Guid.Empty, so parsing failures
        /// never throw here. The same helper appears in the other controllers.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userIdClaim =
                identity.FindFirst(
                    ClaimTypes.NameIdentifier);
            if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out Guid userId))
            {
                return userId;
            }

            return Guid.Empty;
        }
    }
}
