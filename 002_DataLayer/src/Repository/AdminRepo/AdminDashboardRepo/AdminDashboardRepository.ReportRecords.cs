/*
 * Saves, lists, renames and deletes dashboard report records, and emails a user when a report has
 * been generated, as one part of the admin dashboard repository. Every method works through the
 * shared database context, and no method depends on another having run first.
 * AddDashboardReportRecord links the chosen firms to a new record. GetAllReports filters and pages
 * the records. UpdateReportName renames the stored PDF and CSV objects before it changes the
 * record. DeleteReport removes a record directly in the database. The add and email methods return
 * a bool, and the rest return a ResponseType carrying an HTTP-style status code.
 */
using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.EmailConfigurations;
using DataLayer.EmailTemplatesHTML;
using DataLayer.Enums;
using DataLayer.Models;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        // ========== SAVE REPORT ==========
        public async Task<bool> AddDashboardReportRecord(
            string filePath,
            List<ReportTypes> reportTypes,
            List<Guid> firms,
            DateTime generatedAt,
            string title
        )
        {
            // Ids that match no user are dropped without error, and a repeated id still loads that
            // user only once. An empty list saves a report linked to no firms.
            var allFirms = await _context.Users.Where(u => firms.Contains(u.Id)).ToListAsync();
            // The report types are stored as one string of enum names joined by commas with no
            // spaces, so two types become "First,Second". The search in GetAllReports matches
            // against this text.
            var report = new DashboardReport
            {
                Firms = allFirms,
                GeneratedAt = generatedAt,
                Id = Guid.NewGuid(),
                ReportTypes = string.Join(",", reportTypes.Select(r => r.ToString())),
                Title = title,
                URL = filePath
            };
            _context.DashboardReports.Add(report);
            var res = await _context.SaveChangesAsync();
            // The result is true whenever the save wrote at least one row.
            return res > 0;
        }

        // ========== GET ALL REPORTS ==========
        public async Task<ResponseType> GetAllReports(
            int pageNo = 0,
            int pageSize = 10,
            int filterBy = 0,
            string searchTerm = ""
        )
        {
            // The integer filter picks the start of a date range. Any value not listed, including
            // the default 0 unless it matches a DateFilters member, gives null and so no date
            // limit.
            var from = filterBy switch
            {
                ((int)DateFilters.Today) => DateTime.Today,
                ((int)DateFilters.Yesterday) => DateTime.Today.AddDays(-1),
                ((int)DateFilters.CurrentWeek) => CalculateDates().currentWeekStart,
                ((int)DateFilters.CurrentMonth) => CalculateDates().currentMonthStart,
                ((int)DateFilters.CurrentQuarter) => CalculateDates().currentQuarterStart,
                ((int)DateFilters.CurrentYear) => CalculateDates().currentYearStart,
                ((int)DateFilters.LastWeek) => CalculateDates().lastWeekStartDate,
                ((int)DateFilters.LastMonth) => CalculateDates().previousMonthStartDate,
                ((int)DateFilters.LastQuarter) => CalculateDates().previousQuarterStart,
                ((int)DateFilters.LastYear) => CalculateDates().last_Year_StartDate,
                _ => (DateTime?)null
            };

            // Each filter has an end as well, which takes in the whole of its last day; only
            // filters with both ends limit the query.
            var to = filterBy switch
            {
                ((int)DateFilters.Today) => DateTime.Today.AddDays(1).AddTicks(-1),
                ((int)DateFilters.Yesterday) => DateTime.Today,
                ((int)DateFilters.CurrentWeek) => CalculateDates().currentWeekStart.AddDays(7),
                ((int)DateFilters.CurrentMonth)
                    => CalculateDates().currentMonthStart.AddMonths(1).AddTicks(-1),
                ((int)DateFilters.CurrentQuarter) => CalculateDates().currentQuarterEnd,
                ((int)DateFilters.CurrentYear) => CalculateDates().currentYearEnd.AddDays(1).AddTicks(-1),
                ((int)DateFilters.LastWeek) => CalculateDates().lastWeekEndDate.AddDays(1).AddTicks(-1),
                ((int)DateFilters.LastMonth) => CalculateDates().previousMonthEndDate.AddDays(1).AddTicks(-1),
                ((int)DateFilters.LastQuarter) => CalculateDates().previousQuarterEnd,
                ((int)DateFilters.LastYear) => CalculateDates().last_Year_EndDate.AddDays(1).AddTicks(-1),
                _ => (DateTime?)null
            };
            // Query building starts from the whole table, and each later Where adds a condition,
            // so the date and search filters must both hold.
            IQueryable<DashboardReport> query = _context.DashboardReports;
            if (from.HasValue && to.HasValue)
            {
                // Both ends are inclusive, so a report stamped exactly on either boundary is
                // returned.
                query = query.Where(s => s.GeneratedAt >= from && s.GeneratedAt <= to);
            }
            // A null or empty search term leaves the query unfiltered by text.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                // A report matches if its title, its comma-joined type names, or the name of any
                // linked firm contains the term. Whether case matters depends on how the database
                // compares strings.
                query = query.Where(r =>
                    r.Title.Contains(searchTerm)
                    || r.ReportTypes.Contains(searchTerm)
                    || r.Firms.Any(f => f.FirmName.Contains(searchTerm))
                );
            }
            // Skip and Take run before Select, so a page holds up to pageSize reports after
            // filtering; pageNo counts from 0, so pageNo 2 with pageSize 10 skips 20 rows. Pages
            // run from the newest report, the id settling equal times.
            var results = await query
                .Include(r => r.Firms)
                .OrderByDescending(r => r.GeneratedAt)
                .ThenBy(r => r.Id)
                .Skip(pageNo * pageSize)
                .Take(pageSize)
                .Select(r => new
                {
                    r.Id,
                    r.Title,
                    r.ReportTypes,
                    GeneratedAt = r.GeneratedAt.ToString("MMMM d, yyyy"),
                    Firm = string.Join(", ", r.Firms.Select(f => f.FirmName)),
                    r.URL,
                })
                .ToListAsync();
            // Data is a list of anonymous objects. GeneratedAt is formatted as the full month
            // name, the day without a leading zero and a four-digit year, and Firm joins the firm
            // names with a comma and a space.
            return new ResponseType
            {
                Data = results,
                Title = Constants.ReportsFetchedSuccessfullyText,
                StatusCode = 200
            };
        }

        // ========== SEND EMAIL ==========
        public async Task<bool> SendReportGenerationEmail(
            Guid userId,
            string baseFileName,
            List<string> firmNames,
            List<string> reportTypes,
            string generatedAt
        )
        {
            // Any exception thrown while loading the user, building the template or sending the
            // mail becomes false.
            try
            {
                // An unknown userId gives a null user, and an empty string is then passed as the
                // recipient.
                var user = await _context.Users.FindAsync(userId);
                string htmlBody = ReportGenerated.EmailTemplate(
                    baseFileName,
                    string.Join(",", firmNames),
                    string.Join(",", reportTypes),
                    generatedAt
                );
                // The lists are joined with commas and no spaces before they go into the template.
                return await _emailServices.SendEmailAsync(
                    user?.Email ?? "",
                    "Report Generation Email",
                    htmlBody
                );
            }
            catch (Exception)
            {
                // The caller cannot tell a failed lookup from a failed send, because both return
                // false.
                return false;
            }
        }

        // ========== UPDATE / RENAME REPORT ==========
        public async Task<ResponseType> UpdateReportName(UpdateReportDto updateReportDto)
        {
            try
            {
                // Firms are loaded here so the response can list the firm names without another
                // query.
                var report = await _context
                    .DashboardReports.Include(r => r.Firms)
                    .FirstOrDefaultAsync(r => r.Id == updateReportDto.Id);
                if (report == null)
                    return new ResponseType
                    {
                        Title = "No report found against given Id",
                        StatusCode = 404,
                        Data = null
                    };
                // The title check runs over every report, including this one, so renaming a report
                // to its current title returns 409.
                var reportExist = await _context.DashboardReports.FirstOrDefaultAsync(r =>
                    r.Title == updateReportDto.Title
                );
                if (reportExist != null)
                    return new ResponseType
                    {
                        Title = "This name is already being used by another report! Please choose a different name.",
                        StatusCode = 409,
                        Data = null
                    };

                // The stored files are named after the report title plus .pdf or .csv. Both
                // objects are renamed before the record is touched.
                dynamic pdfRename = await _objectStorageService.RenameObject(
                    "",
                    report.Title + ".pdf",
                    updateReportDto.Title + ".pdf",
                    true
                );
                dynamic csvRename = await _objectStorageService.RenameObject(
                    "",
                    report.Title + ".csv",
                    updateReportDto.Title + ".csv",
                    true
                );

                // The null-conditional makes a null result count as a failure, just like a non-200
                // status.
                if (pdfRename?.StatusCode != 200 || csvRename?.StatusCode != 200)
                    return new ResponseType
                    {
                        Title = "Some Error Occured! please try again later!",
                        StatusCode = 500,
                        Data = null
                    };

                string pdfUrl = "";
                // This cast throws if the returned object is not backed by a string-keyed
                // dictionary, and the catch then turns that into a 500.
                IDictionary<string, object> pdfRenameValues = (IDictionary<string, object>)pdfRename;
                if (pdfRenameValues.ContainsKey("Url"))
                    pdfUrl = pdfRenameValues["Url"] as string ?? "";

                string csvUrl = "";
                IDictionary<string, object> csvRenameValues = (IDictionary<string, object>)csvRename;
                if (csvRenameValues.ContainsKey("Url"))
                    csvUrl = csvRenameValues["Url"] as string ?? "";

                report.Title = updateReportDto.Title;
                // The URL column holds the CSV link first and the PDF link second, separated by a
                // comma. A result without a Url key leaves its half empty, giving for example
                // ",pdf-link".
                report.URL = csvUrl + "," + pdfUrl;
                // The report is tracked from the query above, so setting its properties is enough
                // for this save to write them.
                await _context.SaveChangesAsync();

                // Build updated report object for response
                var reportToReturn = new
                {
                    report.Id,
                    report.Title,
                    report.ReportTypes,
                    GeneratedAt = report.GeneratedAt.ToString("MMMM d, yyyy"),
                    Firm = string.Join(", ", report.Firms.Select(f => f.FirmName)),
                    report.URL
                };

                // The response has the same shape as one row from GetAllReports, so callers can
                // swap it in place of that row.
                return new ResponseType
                {
                    Data = reportToReturn,
                    Title = "Report Name updated Successfully!",
                    StatusCode = 200
                };
            }
            catch (Exception)
            {
                // Any exception, including one from object storage or the save, ends here with a
                // generic 500 and no data.
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = "Some Error Occured! Please try in a while!"
                };
            }
        }

        // ========== DELETE REPORT ==========
        public async Task<ResponseType> DeleteReport(Guid id)
        {
            try
            {
                // ExecuteDeleteAsync sends the DELETE to the database at once, without loading the
                // entity or going through the change tracker. It returns the number of rows
                // removed, so 0 means no report had this id.
                var res = await _context
                    .DashboardReports.Where(r => r.Id == id)
                    .ExecuteDeleteAsync();
                if (res == 0)
                    return new ResponseType
                    {
                        Title = "No report found against given Id to delete",
                        StatusCode = 404,
                        Data = null
                    };
                await _context.SaveChangesAsync();

                // The message reports the deleted row count taken from res, along with the
                // requested id.
                return new ResponseType
                {
                    Data = $"{res} report deleted with Id {id}",
                    Title = "Report deleted Successfully!",
                    StatusCode = 200
                };
            }
            catch (Exception)
            {
                // A database error during the delete ends here as a 500.
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = "Some Error Occured! Please try in a while!"
                };
            }
        }
    }
}
