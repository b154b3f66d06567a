/*
 * Reads and writes reports and their cases through PrmsDbContext and wraps each outcome with
 * Paging.Result. UploadReport stores a report the caller has already split into cases, Cancel
 * removes a whole report, and Avoid removes chosen cases and lowers the report's count to match.
 * The three writing methods each call SaveChangesAsync once; GetCoordinatesForTemplate only reads.
 */
using DataLayer.Dtos.ReportDto;
using DataLayer.Utils;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace DataLayer.Repositories.ReportRepository
{
    public class ReportRepository : IReportRepository
    {
        private readonly PrmsDbContext _context;

        public ReportRepository(PrmsDbContext context)
        {
            _context = context;
        }

        public async Task<ResponseType> GetCoordinatesForTemplate(Guid policeTemplateId)
        {
            // Checked first, so a missing template gives 404 while a template with no boxes still
            // gives 200 with an empty list.
            if (!await _context.PoliceTemplates.AnyAsync(x => x.Id == policeTemplateId))
            {
                return Paging.Result(404, "Police template not found.");
            }
            // Include loads each box's PlaceHolder in the same query. Rows tied only to a cover
            // template have no matching PoliceTemplateId and are left out.
            var coordinates = await _context.Coordinates.Include(x => x.PlaceHolder).Where(x => x.PoliceTemplateId == policeTemplateId).ToListAsync();
            return Paging.Result(200, "Coordinates found.", coordinates);
        }

        /// <summary>
        /// Saves the report the service split, with each case's extracted values as JSON.
        /// </summary>
        public async Task<ResponseType> UploadReport(UploadReportDto uploadReportDto, Guid userId)
        {
            try
            {
                var report = new Report
                {
                    Name = uploadReportDto.ReportName,
                    FilePath = uploadReportDto.FilePath,
                    ReportDate = uploadReportDto.ReportDate,
                    PoliceTemplateId = uploadReportDto.PoliceTemplateId,
                    TotalCases = uploadReportDto.TotalCases,
                    TotalPages = uploadReportDto.TotalPages,
                    Cases = uploadReportDto.uploadCaseDtos.Select(x => new Case
                    {
                        Pages = x.Pages,
                        CaseName = x.CaseName,
                        FilePath = x.FilePath,
                        CaseNo = x.CaseNo,
                        ClientName = x.ClientName,
                        ExtractedData = JsonConvert.SerializeObject(x.extracteddata),
                        IsProcessing = false
                    }).ToList()
                };
                _context.Reports.Add(report);
                // EF Core gives the Guid keys values when the entities are added, so report.Id and
                // each case Id are set for the reply below.
                await _context.SaveChangesAsync();
                return Paging.Result(200, "File uploaded successfully.", new
                {
                    report.Id,
                    report.Name,
                    report.TotalCases,
                    report.TotalPages,
                    Cases = report.Cases.Select(x => new { x.Id, x.CaseName, x.Pages, x.CaseNo, x.ClientName, x.ExtractedData })
                });
            }
            catch (Exception ex)
            {
                // Any failure, including a null case list or a database error, ends here as a 500
                // carrying the exception's message.
                return Paging.Result(500, ex.Message);
            }
        }

        /// <summary>
        /// Discards an uploaded report with its cases.
        /// </summary>
        public async Task<ResponseType> Cancel(Guid reportId)
        {
            // FindAsync looks up by primary key and returns an entity this context already tracks
            // without running a query.
            var report = await _context.Reports.FindAsync(reportId);
            if (report == null)
            {
                return Paging.Result(404, "Report not found.");
            }
            // Case.ReportId is a required key, so by EF Core convention the delete cascades to the
            // report's cases.
            _context.Reports.Remove(report);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Report cancelled successfully.");
        }

        /// <summary>
        /// Leaves the named cases out of the report.
        /// </summary>
        public async Task<ResponseType> Avoid(AvoidReportDto dto, Guid userId)
        {
            var report = await _context.Reports.Include(x => x.Cases).FirstOrDefaultAsync(x => x.Id == dto.ReportId);
            if (report == null)
            {
                return Paging.Result(404, "Report not found.");
            }
            // Only cases of this report can match, so ids from other reports or unknown ids are
            // ignored and a repeated id counts once. For example, TotalCases 5 with CaseIds
            // holding two of its cases and one stray id removes two and leaves 3. An empty match
            // still saves and returns 200 with the count unchanged.
            var cases = report.Cases.Where(x => dto.CaseIds.Contains(x.Id)).ToList();
            _context.Cases.RemoveRange(cases);
            // Lowered by the number of cases actually removed, not by the length of CaseIds;
            // TotalPages stays as it was.
            report.TotalCases -= cases.Count;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Cases avoided successfully.", new { report.Id, report.TotalCases });
        }
    }
}
