/*
 * Manages cover templates under api/cover-templates for the organization and staff roles. It
 * uploads, lists, fetches, updates and deletes them, removes placeholder coordinates, and fetches
 * a template together with case details. Uploads take their storage folder from the configuration
 * key FilePaths:CoverTemplates and are refused with 409 unless the service's IsPdfFile accepts the
 * file. Actions that act for the caller take its id from the NameIdentifier claim; the rest
 * forward only a DTO or a route id. Each result's own StatusCode becomes the HTTP status.
 */
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.CoverTemplateService;
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using System.Security.Claims;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/cover-templates")]
    public class CoverTemplateController : ControllerBase
    {

        private readonly ICoverTemplateService _coverTemplateService;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Builds the 400 error bodies sent for an empty template id.
        /// </summary>
        private readonly ApiResponse _apiResponse = new ApiResponse();
        public CoverTemplateController(ICoverTemplateService coverTemplateService, IConfiguration configuration)
        {
            _coverTemplateService = coverTemplateService;
            _configuration = configuration;
        }

        [RequestSizeLimit(524288000)] // Set to 500MB in bytes
        [HttpPost]
        public async Task<object> UploadCoverTemplate([FromForm] CreateCoverTemplateDto createCoverTemplateDto)
        {
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            // A missing key yields null from IConfiguration, and that value goes to the service as
            // is.
            string path = _configuration["FilePaths:CoverTemplates"];
            // The type check runs before any upload work. A non-PDF never reaches the service and
            // gets 409 with a ResponseType title rather than 400.
            if (!_coverTemplateService.IsPdfFile(createCoverTemplateDto.CoverTemplate))
            {
                return StatusCode(StatusCodes.Status409Conflict, new ResponseType { StatusCode = 409, Title = "Please upload a PDF file." });
            }
            var result = await _coverTemplateService.UploadCoverTemplate(createCoverTemplateDto, path, UserId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpDelete("{coverTemplateId}")]
        public async Task<object> DeleteCoverTemplateById([FromRoute] Guid coverTemplateId, string password)
        {
            // A Guid.Empty route value binds without error, so it is rejected here with 400 before
            // the service is called.
            if (coverTemplateId == Guid.Empty)
            {
                return BadRequest(_apiResponse.errorResponse("Cover Tamplate Id Cannot be null", null));
            }
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _coverTemplateService.DeleteCoverTemplateById(coverTemplateId, password, UserId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpDelete("remove-coordinates/{coordinateid}")]
        public async Task<object> DeleteCoordinatesForPlaceHolder([FromRoute] Guid coordinateid)
        {
            // Only the coordinate id is passed; no user id reaches the service for this deletion.
            var result = await _coverTemplateService.DeleteCoordinatesForPlaceHolder(coordinateid);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet]
        public async Task<object> GetAllCoverTemplates(int pageNo = 0, int pageSize = 5, string? templateName = null, DateTime? date = null)
        {
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _coverTemplateService.GetAllCoverTemplates(UserId, pageNo, pageSize, templateName, date);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("{coverTemplateId}")]
        public async Task<object> GetCoverTemplateById([FromRoute] Guid coverTemplateId)
        {
            // Same Guid.Empty guard as the delete action, returning 400 before any lookup.
            if (coverTemplateId == Guid.Empty)
            {
                return BadRequest(_apiResponse.errorResponse("Cover Tamplate Id Cannot be null", null));
            }
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _coverTemplateService.GetCoverTemplateById(coverTemplateId, UserId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("{coverTemplateId}")]
        public async Task<object> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto)
        {
            var result = await _coverTemplateService.UpdateCoverTemplate(updateCoverTemplateDto);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("cover-template-with-case-details")]
        public async Task<object> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto)
        {
            var result = await _coverTemplateService.GetCoverTemplateByIdWithCaseDetails(coverLetterViewDto);
            return StatusCode(result.StatusCode, result);
        }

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
