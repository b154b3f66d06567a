/*
 * Produces police-report and cover-letter downloads under api/downloads for the organization and
 * staff roles. Each action passes its request DTO straight to the download service and returns the
 * result with its own status code. Any exception becomes a 500 ResponseType whose Title is the
 * exception message. No caller id is read from the claims here.
 */
using BusinessLayer.Services.AuthServices;
using BusinessLayer.Services.DownloadServices;
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Models;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/downloads")]
    public class DownloadController : ControllerBase
    {
        private readonly IDownloadService _downloadService;

        public DownloadController(IDownloadService downloadService)
        {
            _downloadService = downloadService;
        }

        [HttpPost("police-reports")]
        public async Task<object> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto)
        {
            try
            {
                var result = await _downloadService.DownloadPoliceReport(downloadPoliceReportDto);
                return StatusCode(result.StatusCode, result);
            }
            catch (Exception ex)
            {
                // Failures use ResponseType with the exception text as Title, the same shape
                // AuthController.Login returns for errors.
                return StatusCode(500, new ResponseType 
                { 
                    StatusCode = 500,
                    Title = ex.Message
                });
            }
        }

        [HttpPost("cover-letters")]
        public async Task<object>  DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto)
        {
            try
            {
                var result = await _downloadService.DownloadCoverLetter(downloadCoverLetterDto);
                return StatusCode(result.StatusCode, result);
            }
            catch (Exception ex)
            {
                // Same exception-to-500 conversion as the police-report action.
                return StatusCode(500, new ResponseType 
                {
                    StatusCode = 500, 
                    Title = ex.Message
                });
            }
        }
    }
}
