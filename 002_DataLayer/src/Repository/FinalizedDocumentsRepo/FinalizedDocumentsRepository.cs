/*
 * Lists finalized cases and the per-passenger documents of the account that owns the caller, and
 * turns stored object keys into download links. Listing filters narrow an IQueryable that
 * Paging.PageAsync then pages. The download methods load cases or reports and pass each key
 * through Link, which asks the object storage service only for keys that Stored accepts. Links
 * gathers a case's merged document, cover letter and passenger files, filtered by type.
 * ExportExcelData builds CSV text from each case's ExtractedData JSON, and Paging.Result wraps
 * each answer, giving 404 when nothing matches.
 */
using System.Text;
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;

namespace DataLayer.Repository.FinalizedDocumentsRepo
{
    /// <summary>
    /// Finalized cases and their stored documents; downloads answer links to the stored files.
    /// </summary>
    public class FinalizedDocumentsRepository : IFinalizedDocumentsRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IObjectStorageService _objectStorageService;

        public FinalizedDocumentsRepository(PrmsDbContext context, IObjectStorageService objectStorageService)
        {
            _context = context;
            _objectStorageService = objectStorageService;
        }

        public async Task<ResponseType> GetAllFinalizedDocuments(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? finalizedDate, string? templateName)
        {
            // Cases are matched to the owner through Report.PoliceTemplate.UserId, so the id that
            // Ownership.OwnerId resolves from userId decides what is listed.
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.Cases.Where(x => x.Status == CaseStatuses.Finalized && x.Report.PoliceTemplate.UserId == ownerId);
            if (!string.IsNullOrEmpty(fileName))
            {
                // Both sides are lowered, which makes the match case-insensitive; each optional
                // filter adds another Where, so all given filters must hold.
                query = query.Where(x => x.Report.Name.ToLower().Contains(fileName.ToLower()));
            }
            if (finalizedDate.HasValue)
            {
                // Only the date parts are compared, so any time on the given day matches; cases
                // with no FinalizedAt never match.
                query = query.Where(x => x.FinalizedAt!.Value.Date == finalizedDate.Value.Date);
            }
            if (!string.IsNullOrEmpty(templateName))
            {
                query = query.Where(x => x.Report.PoliceTemplate.Name.ToLower().Contains(templateName.ToLower()));
            }
            // The projection runs in the query, so only these columns are read; the most recently
            // finalized case comes first.
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.FinalizedAt).Select(x => new
                {
                    CaseId = x.Id,
                    x.CaseName,
                    x.ClientName,
                    x.CaseNo,
                    x.ReportId,
                    FileName = x.Report.Name,
                    TemplateName = x.Report.PoliceTemplate.Name,
                    x.FinalizedAt,
                    x.IsDownloadable
                }),
                pageNo, pageSize, "finalizedDocuments", "Finalized documents fetched successfully.");
        }

        public async Task<ResponseType> GetAllFinalizedIndividualDocuments(Guid userId, int pageNo, int pageSize, string? fileName)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.CasePassengers.Where(x => x.Case.Report.PoliceTemplate.UserId == ownerId);
            if (!string.IsNullOrEmpty(fileName))
            {
                query = query.Where(x => x.Case.Report.Name.ToLower().Contains(fileName.ToLower()));
            }
            // The projection stays translatable to the query. The mapper then runs on each loaded
            // row of the page, because Link is async and calls storage; that is two link calls per
            // row, with null wherever a key is not stored.
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.CreatedAt).Select(x => new { x.Id, x.Name, x.CaseId, x.Case.CaseName, FileName = x.Case.Report.Name, x.FilePath, x.CoverTemplatePath, x.CreatedAt }),
                pageNo, pageSize, "individualDocuments", "Individual documents fetched successfully.",
                async x => new { x.Id, x.Name, x.CaseId, x.CaseName, x.FileName, Url = await Link(x.FilePath), CoverLetterUrl = await Link(x.CoverTemplatePath), x.CreatedAt });
        }

        /// <summary>
        /// type: "case" (the merged document), "coverletter", "passengers", or none for all three.
        /// </summary>
        public async Task<ResponseType> DownloadSingleFile(Guid caseId, string? type)
        {
            // Include loads Passengers, which Links reads; a case that exists but is not finalized
            // also gets 404.
            var foundCase = await _context.Cases.Include(x => x.Passengers).FirstOrDefaultAsync(x => x.Id == caseId && x.Status == CaseStatuses.Finalized);
            if (foundCase == null)
            {
                return Paging.Result(404, "Finalized case not found.");
            }
            return Paging.Result(200, "Links generated successfully.", await Links(foundCase, type));
        }

        public async Task<ResponseType> DownloadBulkDocuments(Guid reportId, string type)
        {
            // Cases come in creation order, so links are grouped case by case in that order. A
            // type other than the three that Links knows yields no links, but still returns 200
            // with an empty list when cases exist.
            var cases = await _context.Cases.Include(x => x.Passengers)
                .Where(x => x.ReportId == reportId && x.Status == CaseStatuses.Finalized)
                .OrderBy(x => x.CreatedAt)
                .ToListAsync();
            if (cases.Count == 0)
            {
                return Paging.Result(404, "Finalized cases not found.");
            }
            var links = new List<object>();
            foreach (var foundCase in cases)
            {
                links.AddRange(await Links(foundCase, type));
            }
            return Paging.Result(200, "Links generated successfully.", links);
        }

        /// <summary>
        /// One row a case: its number, client, pages and statuses, then every extracted value.
        /// </summary>
        public async Task<ResponseType> ExportExcelData(Guid reportId)
        {
            // Every case of the report is exported, whatever its status, in creation order.
            var cases = await _context.Cases.Where(x => x.ReportId == reportId).OrderBy(x => x.CreatedAt).ToListAsync();
            if (cases.Count == 0)
            {
                return Paging.Result(404, "Data not found.");
            }
            // JObject.Parse throws on null or on text that is not a JSON object, so one bad
            // ExtractedData aborts the whole export.
            var values = cases.Select(x => JObject.Parse(x.ExtractedData)).ToList();
            // Columns are the union of property names in first-seen order: if case A has a and b
            // and case B has b and c, the keys are a, b, c.
            var keys = values.SelectMany(x => x.Properties().Select(p => p.Name)).Distinct().ToList();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", new[] { "Case No", "Client Name", "Pages", "Verification", "Qualification", "Status" }.Concat(keys).Select(Escape)));
            for (int i = 0; i < cases.Count; i++)
            {
                var row = new[] { cases[i].CaseNo, cases[i].ClientName, cases[i].Pages, cases[i].VerificationStatus?.ToString(), cases[i].QualificationStatus?.ToString(), cases[i].Status.ToString() }
                    .Concat(keys.Select(k => values[i][k]?.ToString()));
                csv.AppendLine(string.Join(",", row.Select(Escape)));
            }
            return Paging.Result(200, "Data exported successfully.", csv.ToString());
        }

        public async Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto)
        {
            // Ids with no matching report are skipped, and the result is 404 only when none match.
            var reports = await _context.Reports.Where(x => downloadPoliceReportDto.ReportIds.Contains(x.Id)).ToListAsync();
            if (reports.Count == 0)
            {
                return Paging.Result(404, "Data not found.");
            }
            var links = new List<object>();
            foreach (var report in reports)
            {
                // Url is null for a report whose FilePath is not stored.
                links.Add(new { report.Id, report.Name, Url = await Link(report.FilePath) });
            }
            return Paging.Result(200, "Links generated successfully.", links);
        }

        public async Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto)
        {
            // Stored is a C# method, so it runs on the loaded rows after ToListAsync; cases
            // without a cover letter are dropped before the 404 check.
            var cases = (await _context.Cases.Where(x => downloadCoverLetterDto.CaseIds.Contains(x.Id)).ToListAsync()).Where(x => Stored(x.CoverTempaltePath)).ToList();
            if (cases.Count == 0)
            {
                return Paging.Result(404, "Data not found.");
            }
            var links = new List<object>();
            foreach (var foundCase in cases)
            {
                links.Add(new { foundCase.Id, foundCase.CaseName, Url = await Link(foundCase.CoverTempaltePath) });
            }
            return Paging.Result(200, "Links generated successfully.", links);
        }

        /// <summary>
        /// Adds at most one case link and one cover letter link, then one link per passenger.
        /// Passenger links are added even when the file key is not stored, with Url null.
        /// </summary>
        private async Task<List<object>> Links(Case foundCase, string? type)
        {
            var links = new List<object>();
            // The merged document is checked only for empty, so a key of "false" here still adds a
            // link, with Url null.
            if ((type == null || type == "case") && !string.IsNullOrEmpty(foundCase.FinalizedDocumentPath))
            {
                links.Add(new { foundCase.Id, Type = "case", Name = foundCase.CaseName, Url = await Link(foundCase.FinalizedDocumentPath) });
            }
            if ((type == null || type == "coverletter") && Stored(foundCase.CoverTempaltePath))
            {
                links.Add(new { foundCase.Id, Type = "coverletter", Name = foundCase.CaseName, Url = await Link(foundCase.CoverTempaltePath) });
            }
            if (type == null || type == "passengers")
            {
                foreach (var passenger in foundCase.Passengers)
                {
                    links.Add(new { foundCase.Id, Type = "passengers", passenger.Name, Url = await Link(passenger.FilePath) });
                }
            }
            return links;
        }

        private async Task<string?> Link(string? key)
        {
            // Keys that Stored rejects return null without calling storage; 30 is passed to
            // GetObject as given.
            return Stored(key) ? await _objectStorageService.GetObject(key!, 30) : null;
        }

        /// <summary>
        /// The finalize job stores "false" where a file could not be made.
        /// </summary>
        private static bool Stored(string? key)
        {
            return !string.IsNullOrEmpty(key) && key != "false";
        }

        private static string Escape(string? value)
        {
            // Null becomes an empty cell. A value holding a comma, quote or line break is quoted
            // with its inner quotes doubled, as CSV readers expect, so a"b,c becomes "a""b,c".
            value ??= "";
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
