/*
 * Serves finalized documents under api/finalized-documents to organization and staff roles. It
 * offers paged listings of finalized and individual documents tied to the caller's NameIdentifier
 * claim, single and bulk downloads by id, and a CSV export. Most actions forward to
 * IFinalizedDocumentsService and return its status code with the result as the body.
 * ExportExcelData is the exception: on a 200 result it streams the result's Data as UTF-8 CSV
 * bytes, and any other status falls back to the JSON result.
 */
using System.IO;
using BusinessLayer.ApiResponses;
using BusinessLayer.Services.FinalizedDocumentsServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/finalized-documents")]
    public class FinalizedDocumentsController : ControllerBase
    {
        private readonly IFinalizedDocumentsService _finalizedDocumentsService;

        public FinalizedDocumentsController(IFinalizedDocumentsService finalizedDocumentsService)
        {
            _finalizedDocumentsService = finalizedDocumentsService;
        }

        [HttpGet]
        public async Task<object> GetAllFinalizedDocuments(int pageNo = 0, int pageSize = 5,
            string? fileName = null, DateTime? finalizedDate = null, string? templateName = null)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userid = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _finalizedDocumentsService.GetAllFinalizedDocuments(
                userid, pageNo, pageSize, fileName,finalizedDate, templateName);
            return StatusCode(result.StatusCode, result);
        }

        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var subClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (subClaim != null && Guid.TryParse(subClaim.Value, out Guid userId))
            {
                return userId;
            }
            return Guid.Empty; // Return Guid.Empty if the claim is not found or cannot be converted to Guid
        }

        [HttpGet("download/{caseId}")]
        public async Task<object> DownloadSingleFile([FromRoute] Guid caseId, string? type = null)
        {
            var result = await _finalizedDocumentsService.DownloadSingleFile(caseId, type);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("download-bulk/{reportId}")]
        public async Task<object> DownloadBulkDocuments([FromRoute] Guid reportId, string type)
        {
            var result = await _finalizedDocumentsService.DownloadBulkDocuments(reportId, type);
            return StatusCode(result.StatusCode, result);
        }

        private string GetFileNameFromUrl(string url)
        {
            return Path.GetFileName(url);
        }

        [HttpGet("individual-documents")]
        public async Task<object> GetAllFinalizedIndividualDocuments(int pageNo = 0, int pageSize = 5, string? fileName = null)
        {
            var claimsIdentity = HttpContext.User.Identity as ClaimsIdentity;
            var userid = GetUserIdFromClaimsIdentity(claimsIdentity);
            var result = await _finalizedDocumentsService.GetAllFinalizedIndividualDocuments(userid, pageNo, pageSize, fileName);
            return StatusCode(result.StatusCode, result);
        }

        [HttpGet("export-excell-data/{reportId}")]
        public async Task<IActionResult> ExportExcelData([FromRoute]Guid reportId)
        {
            var result = await _finalizedDocumentsService.ExportExcelData(reportId);

            // Only an exact 200 takes the file path. A 204 or 404 from the service, for example,
            // is returned as a JSON result instead.
            if (result.StatusCode == 200)
            {
                var fileName = "exported_data.csv";
                // With Inline set to false the header value is an attachment disposition, so the
                // browser downloads the data as exported_data.csv rather than showing it.
                var contentDisposition = new System.Net.Mime.ContentDisposition
                {
                    FileName = fileName,
                    Inline = false
                };

                // The CSV text is taken from Data.ToString(), so whatever the service places in
                // Data is what ends up in the file.
                var fileBytes = System.Text.Encoding.UTF8.GetBytes(result.Data.ToString());
                // This stream is not disposed here; the FileStreamResult returned below owns it
                // and disposes it after writing the response.
                var memoryStream = new MemoryStream(fileBytes);

                Response.Headers.Add("Content-Disposition", contentDisposition.ToString());
                return File(memoryStream, "text/csv", fileName);
            }

            return StatusCode(result.StatusCode, result);
        }
    }
}
