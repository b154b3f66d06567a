/*
 * Lists cases under api/searchcase for users in the organization or staff role, with results paged
 * and filtered by query values. The single action reads the caller id from the NameIdentifier
 * claim. It passes that id, with the paging and filter values, to the search service and returns
 * the service's ResponseType with that response's status code.
 */
using System.Security.Claims;
using BusinessLayer.Services.SearchCaseServices;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/searchcase")]
    public class SearchCaseController : ControllerBase
    {
        private readonly ISearchCaseService _searchCaseService;

        public SearchCaseController(ISearchCaseService searchCaseService)
        {
            _searchCaseService = searchCaseService;
        }

        [HttpGet]
        public async Task<dynamic> GetAllCases(
            int pageNo = 0,
            int pageSize = 5,
            string? clientName = null,
            DateTime? accidentdDate = null,
            string? qualificationStatus = null,
            string? verificationStatus = null
        )
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            ResponseType response = await _searchCaseService.GetAllCases(
                userId,
                pageNo,
                pageSize,
                clientName,
                accidentdDate,
                qualificationStatus,
                verificationStatus);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// Returns Guid.Empty when the NameIdentifier claim is absent or its value is not a valid
        /// GUID.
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
