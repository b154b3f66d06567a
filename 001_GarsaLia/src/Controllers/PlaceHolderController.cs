/*
 * Handles placeholder records under api/placeholders for organization and staff roles: create,
 * delete with a password, update, fetch one, and a paged list. Each action forwards to
 * IPlaceHolderService and returns the service's status code with its result as the body. Create,
 * delete and both reads pass the caller's id, parsed from the NameIdentifier claim. Update passes
 * only the body DTO. Fetching a single placeholder first checks that the identity is a
 * ClaimsIdentity and answers 409 otherwise.
 */
using System;
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.PlaceHolderServices;
using DataLayer.Dtos.PlaceHolderDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Security.Principal;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/placeholders")]
    public class PlaceHolderController : ControllerBase
    {
        private readonly IPlaceHolderService _placeholderService;
        private readonly ApiResponse _apiResponse = new ApiResponse();

        public PlaceHolderController(IPlaceHolderService placeHolderService)
        {
            _placeholderService = placeHolderService;
        }

        [HttpPost]
        public async Task<dynamic> CreatePlaceHolder
            (CreatePlaceHolderDto createPlaceHolderDto)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var response = await _placeholderService.CreatePlaceHolder
                (createPlaceHolderDto, userId);

            return StatusCode(response.StatusCode, response);
        }

        [HttpDelete("{placeholderId}")]
        public async Task<dynamic> DeletePlaceHolderById
            ([FromRoute] Guid placeholderId, string password)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);

            var result = await _placeholderService.DeletePlaceHolderById(
                placeholderId, password, userId);

            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("{placeholderId}")]
        public async Task<dynamic> UpdatePlaceHolderById
            (UpdatePlaceHolderDto updatePlaceHolderDto)
        {
            var result = await _placeholderService.UpdatePlaceHolderById
                (updatePlaceHolderDto);

            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("{placeholderId}")]
        public async Task<dynamic> GetAllPlaceHolders(Guid placeholderId)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            // The as-cast yields null when the identity is not a ClaimsIdentity. That case is
            // answered with a 409 ResponseType before any claim is read.
            if (claimsIdentity == null)
            {
                var errorResult = new DataLayer.Utils.ResponseType
                {
                    StatusCode = 409,
                    Title = "Invalid token, No such claim token found."
                };
                return StatusCode(errorResult.StatusCode, errorResult);
            }
            var UserId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _placeholderService.GetPlaceHolder(UserId, placeholderId);

            return StatusCode(result.StatusCode, result);
        }

        [HttpGet]
        public async Task<dynamic> GetAllPlaceHolders(int pageNo = 0, int pageSize = 5,
            string? placeholderName = null)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _placeholderService.GetAllPlaceHolders(
                userId, pageNo, pageSize, placeholderName);

            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Same claim parsing as the other controllers: the first NameIdentifier claim parsed as a
        /// Guid. A value such as abc falls through to Guid.Empty, which the service then receives
        /// as the user id.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var subClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (subClaim != null && Guid.TryParse(subClaim.Value, out Guid userId))
            {
                return userId;
            }
            return Guid.Empty; // Return Guid.Empty if the claim is not found or cannot be converted to Guid
        }
    }
}
