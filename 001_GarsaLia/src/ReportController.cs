/*
 * Serves an HTTP API for police report PDFs to callers in the organization or staff roles. Upload,
 * avoid and cancel requests go to the report service, which returns a ResponseType whose
 * StatusCode is reused as the HTTP status. Retrieval finds the report row through the database
 * context and gets a location for its stored file from object storage. It then downloads the
 * bytes, draws text on at most the first five pages and streams the changed PDF back. The caller's
 * user id comes from the NameIdentifier claim.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using BusinessLayer.Services;
using DataLayer.Utils;
using DataLayer.Dtos.ReportDto;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.AspNetCore.Diagnostics;
using DataLayer.Dtos.UserDto;
using AutoMapper;
using Serilog;

using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.IO;

using DataLayer.Models;
using DataLayer.Utils.ObjectStorage;
using System.Net.Http;
using Microsoft.EntityFrameworkCore;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.Extensions.Configuration;

namespace GarsaLia
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/report")]
    public class ReportController : ControllerBase
    {
        private readonly IReportService _reportService;
		private readonly IConfiguration _configuration;
        private readonly PrmsDbContext _context;
        private readonly DataLayer.Utils.ObjectStorage.IObjectStorageService _objectStorageService;
        public ReportController(IReportService reportService,
			IConfiguration configuration,
			IObjectStorageService objectStorageService,
			PrmsDbContext context)
        {
            this._reportService = reportService;
			this._configuration = configuration;
            this._objectStorageService = objectStorageService;
            this._context = context;
        }
		/// <summary>
		/// 500 * 1024 * 1024 = 524,288,000 bytes, which raises the request body limit for this
		/// action only.
		/// </summary>
		[RequestSizeLimit(500 * 1024 * 1024)]
		[HttpPost]
		public async Task<object> UploadReport([FromForm] UploadReportDto uploadReportDto)
		{
			string report_path = _configuration["FilePaths:PoliceReports"];
			var identity = HttpContext.User.Identity as ClaimsIdentity;
			Guid user_id = GetUserIdFromClaimsIdentity(identity);

			// The PDF check runs before anything is passed to the service, and a rejected file
			// gets 409 both as the HTTP status and in the body.
			if (!(_reportService.IsPdfFile(uploadReportDto.Report)))
			{
				return StatusCode(409, new ResponseType() { StatusCode = 409, Title = "Please upload a PDF file." });
			}
			ResponseType _response = await _reportService.UploadReport(uploadReportDto, report_path, user_id);
			return StatusCode(_response.StatusCode, _response);
		}


		[HttpPut("avoid")]
		public async Task<object> Avoid(AvoidReportDto dto)
		{
			var identity = HttpContext.User.Identity as ClaimsIdentity;
			Guid user_id = GetUserIdFromClaimsIdentity(identity);
			var _response = await _reportService.Avoid(dto, user_id);
			return StatusCode(_response.StatusCode, _response);
		}

		/// <summary>
		/// ReportId is not in the route template, so it is bound from the query string; unlike
		/// Avoid, no user id is passed on.
		/// </summary>
		[HttpPut("Cancel")]
		public async Task<object> Cancel(Guid ReportId)
		{
			var _response = await _reportService.Cancel(ReportId);
			return StatusCode(_response.StatusCode, _response);
		}

		private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
		{
			var userIdClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
			// Gives Guid.Empty when the claim is missing or its value does not parse as a Guid, so
			// callers get no exception for a bad claim.
			return userIdClaim != null && Guid.TryParse(userIdClaim.Value, out var userId) ? userId : Guid.Empty;
		}





        [HttpGet("GetPdf/{reportId}")]
        public async Task<IActionResult> GetPDF(Guid reportId)
        {
            try
            {
                string pdfFilePath = await GetFilePath(reportId);

            // GetFilePath returns an empty string when no report row matches, which becomes a 404
            // here.
            if (!string.IsNullOrEmpty(pdfFilePath))
            {


                using (HttpClient client = new HttpClient())
						{
						
				// The string from object storage is used directly as an HTTP address to download
				// the PDF bytes.
				var pdfData = await client.GetByteArrayAsync(pdfFilePath);


                 using PdfLoadedDocument loadedDocument = new PdfLoadedDocument(pdfData);
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 15);

                // Stops at whichever is smaller, five or the page count, so a 3-page document gets
                // 3 stamped pages.
                for (int i = 0; i < 5 && i < loadedDocument.Pages.Count; i++)
                {
                    PdfLoadedPage page = loadedDocument.Pages[i] as PdfLoadedPage;
                
                    page.Graphics.DrawString("Testing string", font, PdfBrushes.Black, new Syncfusion.Drawing.PointF(20, 20));

                }

                MemoryStream stream = new MemoryStream();
                loadedDocument.Save(stream);
                 // Rewinds the stream after Save so the file result reads from the start;
                 // otherwise the response body would be empty.
                 stream.Position = 0;

              return File(stream, "application/pdf","ModifiedDocument.pdf");
			  }


            }
             else
            {
                return NotFound();
            }

            }
            catch (Exception ex)
            {
                // Any failure in lookup, download or PDF handling ends up here as a plain 500 with
                // fixed text.
                return StatusCode(500, "Internal Server Error");
            }
        }


        private async Task<string> GetFilePath(Guid reportId)
        {
            try
            {
                Models.Report report = await _context.Reports.FindAsync(reportId);

                if (report != null)
				{

					
					 // Passes the report's stored FilePath and 30 to the storage service and
					 // returns its string unchanged.
					 string pdfFilePath = await _objectStorageService.GetObject(report.FilePath, 30);
					return  pdfFilePath;

				}
				return "";
				
            }
            catch (Exception ex)
            {
               // Rethrows with the original stack trace, leaving GetPDF's catch to turn the error
               // into a 500.
               throw ;
            }
        }

    }

   
}
