/*
 * Exposes the case-file HTTP API under api/file to callers in the organization or staff role. Each
 * action hands its route, query and body values to the injected IFileService and replies with the
 * status code carried in the service result, sending the whole result object as the body. Listing,
 * verifying, qualifying and qualification updates first read the caller's NameIdentifier claim
 * through GetUserIdFromClaimsIdentity and pass that Guid along. Passenger edits, conversion,
 * finalization and detail updates forward only the ids and payloads they receive. The only state
 * the controller holds is the service reference.
 */
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.FileServices;
using DataLayer.Dtos.FileDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System.Security.Claims;
using GarsaLia.Configurations;

namespace GarsaLia.Controllers
{
    /// <summary>
    /// A caller holding either listed role is admitted to every action; anyone else is refused
    /// before an action runs.
    /// </summary>
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/file")]
    public class FileController : ControllerBase
    {
        /// <summary>
        /// Set once by dependency injection and used by every action; the controller does no case
        /// work itself.
        /// </summary>
        private readonly IFileService _fileService;

        public FileController(IFileService fileService)
        {
            _fileService = fileService;
        }

        [HttpGet]
        public async Task<object> GetAllFiles(int pageNo = 0, 
            int pageSize = 5, string? fileName = null, DateTime? accidentDate = null)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userid = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _fileService.GetAllFiles(userid, pageNo, pageSize, fileName, accidentDate);
            // The service's status code becomes the HTTP status, and its full result is the body;
            // every action below ends the same way.
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("update-qualification/{caseId}")]
        public async Task<object> UpdateQualification([FromRoute] Guid caseId, UpdateQualificationDto updateQualificationDto)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);

            var result = await _fileService.UpdateQualification(caseId, updateQualificationDto, userId);    
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("view-report-by-id")]
        public async Task<object> ViewReportById(Guid reportId, int pageNo = 0, int pageSize = 5)
        {
            // Unlike the listing, no user id is passed here: the report is looked up by id alone,
            // with the same paging defaults.
            var result = await _fileService.ViewReportById(reportId, pageNo, pageSize);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("verify-case/{caseId}")]
        public async Task<object> VerifyCase([FromRoute] Guid caseId)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _fileService.VerifyCase(caseId, userId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("convert-case/{caseId}")]
        public async Task<object> ConvertCase([FromRoute] Guid caseId)
        {

            var result = await _fileService.ConvertCase(caseId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("qualify-case/{caseId}")]
        public async Task<object> QualifyCase([FromRoute] Guid caseId, QualificationStatuses status, string message)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _fileService.QualifyCase(caseId, status, userId, message);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("update-case-type/{caseId}")]
        public async Task<object> UpdateCaseType([FromRoute] Guid caseId, UpdateCaseTypeDto updateCaseTypeDto)
        {

            var result = await _fileService.UpdateCaseType(caseId, updateCaseTypeDto);
            return StatusCode(result.StatusCode, result);
        }
        [HttpPut("update-passengers/{caseId}")]
        public async Task<object> UpdatePassenger([FromRoute] Guid caseId, UpdatePassengerDto passengerDto)
        {

            var result = await _fileService.UpdatePassenger(caseId, passengerDto);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("add-new-passengers")]
        public async Task<object> AddNewPassenger(AddNewPassengerDto addNewPassengerDto)
        {

            var result = await _fileService.AddNewPassenger(addNewPassengerDto);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPut("remove-passengers/{caseId}")]
        public async Task<object> RemovePassenger([FromRoute] Guid caseId, RemovePassengerDto passengerDto)
        {

            var result = await _fileService.RemovePassenger(caseId, passengerDto);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("{caseId}")]
        public async Task<object> ViewCaseById([FromRoute]Guid caseId)
        {
            var result = await _fileService.ViewCaseById(caseId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("view-report-for-new-case/{reportId}")]
        public async Task<object> ViewReportForNewCaseById([FromRoute]Guid reportId)
        {
            var result = await _fileService.ViewReportForNewCaseById(reportId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("finalize-case")]
        public async Task<object> FinalizeCase(List<DataLayer.Dtos.FileDto.FinalizeCaseDtos.FinalizeCaseDto2> finalizedCaseDto)
        {
            var result = await _fileService.FinalizeCase(finalizedCaseDto);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("finalize-bulk-cases")]
        public async Task<object> FinalizeBulkCases(List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> finalizeBulkDto)
        {
            // Task.Run moves the service call onto a thread-pool thread, but the call is awaited.
            // The response is still sent only after FinalizeBulkCases finishes and its status is
            // known.
            var result = await Task.Run(() => FinalizeBulkCasesInBackground(finalizeBulkDto));

            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Wrapper that Task.Run invokes; it returns the service result unchanged.
        /// </summary>
        private async Task<DataLayer.Utils.ResponseType> FinalizeBulkCasesInBackground(List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> finalizeBulkDto)
        {
            var result = await _fileService.FinalizeBulkCases(finalizeBulkDto);
            return result;
        }

        [HttpPut("update-case-details/{caseId}")]
        public async Task<object> UpdateCaseDetails([FromRoute] Guid caseId, JObject caseData)
        {
            var result = await _fileService.UpdateCaseDetails(caseId, caseData);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("add-mannual-case")]
        public async Task<object> AddManualCase(DataLayer.Dtos.CaseDtos.AddMannualCaseDto dto)
        {
            var result = await _fileService.AddManualCase(dto);
            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Returns the first NameIdentifier claim as a Guid. A claim value like abc fails TryParse
        /// and yields Guid.Empty, so callers see no error and the services receive the empty Guid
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
