/*
 * Manages marketing library templates under api/marketing-library for organization and staff
 * roles. An upload arrives as multipart form data, and the service is asked whether the file is a
 * PDF. A non-PDF is rejected with a 409 ResponseType. Otherwise the form DTO, the folder from the
 * configuration key FilePaths:MarketingTemplates and the caller's id go to the service. Delete and
 * get-by-id refuse Guid.Empty with a 400 built by ApiResponse before calling the service. Listing
 * comes either paged or as a full list, and every service result returns with its own status code.
 */
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.MarketingLibraryServices;
using DataLayer.Dtos.MarketingLibraryDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System;
using DataLayer.Utils;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/marketing-library")]
    public class MarketingLibraryController : ControllerBase
    {
        private readonly IMarketingLbraryService _marketingLbraryService;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Builds the error bodies for the empty-id checks. It is created per controller instance,
        /// so requests do not share it.
        /// </summary>
        private readonly ApiResponse _apiResponse = new ApiResponse();

        public MarketingLibraryController(
            IMarketingLbraryService marketingLbraryService,
            IConfiguration configuration)
        {
            _marketingLbraryService = marketingLbraryService;
            _configuration = configuration;
        }

        [HttpPost]
        public async Task<dynamic> UploadMarketingLibraryTemplate(
            [FromForm] CreateMarketingLibraryDto createMarketingLibraryDto)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);

            // The PDF check runs before the path is read or anything is stored, so a rejected file
            // never reaches the upload service.
            if (!_marketingLbraryService.IsPdfFile(createMarketingLibraryDto.MarketingLibraryTemplate))
            {
                var errorResult = new ResponseType()
                {
                    StatusCode = 409,
                    Title = "Please upload a PDF file."
                };

                return StatusCode(errorResult.StatusCode, errorResult);
            }

            // The path is read from configuration on each request. If the key is absent, the
            // indexer yields null, and that null goes to the service.
            string marketinguploadPath = _configuration["FilePaths:MarketingTemplates"];

            var result = await _marketingLbraryService.UploadMarketingLibraryTemplate(
                createMarketingLibraryDto, marketinguploadPath, userId);

            return StatusCode(result.StatusCode, result);
        }

        [HttpDelete("{marketingLibraryId}")]
        public async Task<dynamic> DeleteMarketingLibraryById(
            [FromRoute] Guid marketingLibraryId, string password)
        {
            // An id that binds to Guid.Empty is answered with 400 here, and no service call is
            // made.
            if (marketingLibraryId == Guid.Empty)
            {
                return BadRequest(_apiResponse.errorResponse
                    ("Marketing Library Id Cannot be null", null));
            }

            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);

            var result = await _marketingLbraryService.DeleteMarketingLibraryById(
                marketingLibraryId, password, userId);

            return StatusCode(result.StatusCode, result);
        }

        [HttpGet]
        public async Task<dynamic> GetAllMarketingLibrary(int pageNo = 0,
            int pageSize = 5, string? templateName = null, DateTime? date = null)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _marketingLbraryService.GetAllMarketingLibrary(
                userId, pageNo, pageSize, templateName, date);

            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("marketing-libraries-list")]
        public async Task<dynamic> GetAllMarketingLibrary()
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;

            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _marketingLbraryService.GetAllMarketingLibrary(
                userId);

            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("get-marketing-library-by-id/{marketingLibraryId}")]
        public async Task<dynamic> GetMarketingLibraryById(
            [FromRoute] Guid marketingLibraryId)
        {
            // Same empty-id guard as the delete action, so an empty Guid never reaches the lookup.
            if (marketingLibraryId == Guid.Empty)
            {
                return BadRequest(_apiResponse.errorResponse
                    ("Marketing Library Id Cannot be null", null));
            }

            var result = await _marketingLbraryService.GetMarketingLibraryById(
                marketingLibraryId);

            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Returns the first NameIdentifier claim as a Guid. A missing claim or non-Guid text
        /// yields Guid.Empty, which the service then receives as the user id.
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
