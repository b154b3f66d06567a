/*
 * Builds the admin dashboard figures. DashboardStats wraps GetDashboardStats in a ResponseType:
 * status 200 with the data on success, or status 500 with the exception message. GetDashboardStats
 * fills one ViewDashboardStats from several section builders and passes each the period type and
 * custom range; only the file-count section also gets the organization filter. GetFilesCountStats
 * turns the period type into a UTC time window, using CalculateDates for calendar periods, and
 * counts the reports, cases, templates and library items created inside it. GetAllOrganizations
 * lists organization users, with a status taken from their latest payment.
 */
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using GarsaLia.Models;
using DataLayer.Dtos.UserDto;
using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.EmailConfigurations;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Newtonsoft.Json;
using MimeKit;
using Microsoft.IdentityModel.Tokens;
using DataLayer.Configurations;
using GarsaLia.Configurations;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        /// <summary>
        /// Database context for the queries below; every count in GetFilesCountStats runs as its
        /// own query through it.
        /// </summary>
        private readonly PrmsDbContext _context;
        private readonly IEmailServices _emailServices;
        private readonly IObjectStorageService _objectStorageService;
       
        public AdminDashboardRepository(
            PrmsDbContext context,
            IEmailServices emailServices,
            IObjectStorageService objectStorageService
            
        )
        {
            _context = context;
            _emailServices = emailServices;
            _objectStorageService = objectStorageService;
        }

        public async Task<ResponseType> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null)
        {
            try
            {
                var response = await GetDashboardStats(type, from, to, organization);
                return new ResponseType()
                {
                    StatusCode = 200,
                    Title = "Data found.",
                    Data = response
                };
            }
            catch (Exception ex)
            {
                return new ResponseType()
                {
                    StatusCode = 500,
                    Title = $"{ex.Message}"
                };
            }
        }

        public async Task<ViewDashboardStats> GetDashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null)
        {
            try
            {
                ViewDashboardStats adminDashboardStats = new ViewDashboardStats();
                // This assigns the whole object and replaces the one made above, so it must run
                // before the section properties are set, or those values would be lost.
                adminDashboardStats = GetSubscriberCountStats(type, from, to);
                // The subscriber, country and revenue sections get type, from and to, but no
                // organization.
                adminDashboardStats.subscriberStats = GetSubscriberStats(type, from, to);
                adminDashboardStats.countryStats = GetCountryStats(type, from, to);
                adminDashboardStats.revenueStats = GetRevenueStats(type, from, to);
                adminDashboardStats.Organizations = await GetAllOrganizations();
                // This is null when GetFilesCountStats does not recognise type.
                adminDashboardStats.DashboardDataCounts = GetFilesCountStats(type, from, to, organization);
                return adminDashboardStats;
            }
            catch (Exception)
            {
                // DashboardStats answers a failure with 500 and its message.
                throw;
            }
        }
        
        /// <summary>
        /// Returns the same counts object GetFilesCountStats builds, with no await and no CSV text
        /// made here. A null type means all time, and an unrecognised type gives null.
        /// </summary>
        public async Task<GlobalDashboardDto> DownloadFileCountsCsv(string type, DateTime? from, DateTime? to, Guid? organizationId)
        {
            return GetFilesCountStats(type, from, to, organizationId); 
        }

        public async Task<List<FirmDto>> GetAllOrganizations()
        {
            var result = new List<FirmDto>();
            // Include loads each user's payments in the same query, so the status checks below
            // read them in memory. The null check skips users with no role.
            var organizations = await _context.Users.Include(x => x.payments).Where(x => x.userRole != null && x.userRole.Name == "organization").OrderBy(x => x.FirmName).ToListAsync();
            foreach (var organization in organizations)
            {
                var firmDto = new FirmDto()
                {
                    Id = organization.Id,
                    Label = organization.FirmName,
                    Status = organization.Status.ToString()
                };
                // Both checks look at the payment with the latest CreatedAt. With no payments,
                // FirstOrDefault gives null, the lifted comparison null < now is false, and the
                // user's own Status stays.
                if(organization.payments != null && (organization.payments.OrderByDescending(c => c.CreatedAt).FirstOrDefault()?.EndDate < DateTime.UtcNow))
                {
                    firmDto.Status = "Expired";
                }
                // A latest EndDate still in the future gives Renewed. An EndDate exactly equal to
                // now matches neither check, so Status is kept.
                if (organization.payments != null && (organization.payments.Count >= 1 && organization.payments.OrderByDescending(x => x.CreatedAt).FirstOrDefault()!.EndDate > DateTime.UtcNow))
                {
                    firmDto.Status = "Renewed";
                }
                result.Add(firmDto);
            }
            // The list is ordered by Label again, in memory, after the database ordering by
            // FirmName.
            return result.OrderBy(d => d.Label).ToList();
        }

        /// <summary>
        /// The calendar periods, from UTC midnight today, as the other parts of this class define
        /// them: weeks run Monday to Sunday, quarters are three calendar months.
        /// </summary>
        private (DateTime currentWeekStart, DateTime currentMonthStart, DateTime currentQuarterStart, DateTime currentQuarterEnd,
            DateTime currentYearStart, DateTime currentYearEnd, DateTime lastWeekStartDate, DateTime lastWeekEndDate,
            DateTime previousMonthStartDate, DateTime previousMonthEndDate, DateTime previousQuarterStart, DateTime previousQuarterEnd,
            DateTime last_Year_StartDate, DateTime last_Year_EndDate) CalculateDates()
        {
            // All periods start from the UTC date at midnight. Example: on a Wednesday DayOfWeek
            // is 3, and (3 + 6) % 7 = 2 days since Monday, so last week ends 3 days back on
            // Sunday. On a Sunday it is 6, so last week ends 7 days back.
            var today = DateTime.UtcNow.Date;
            // DayOfWeek counts Sunday as 0, so (DayOfWeek + 6) % 7 is the days since Monday and
            // last week ends the day before this week's Monday, on a Sunday too.
            var lastWeekEndDate = today.AddDays(-((int)today.DayOfWeek + 6) % 7 - 1);
            // Integer division maps each month to its quarter's first month. Month 8 gives (8 - 1)
            // / 3 * 3 + 1 = 7, so the quarter starts on the first of month 7.
            var currentQuarterStart = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
            var currentMonthStart = new DateTime(today.Year, today.Month, 1);
            // Ends are not uniform. Quarter ends are the last tick before the next period, while
            // week, month and year ends are midnight at the start of their last day, so a caller
            // that needs the whole last day must extend it.
            return (
                lastWeekEndDate.AddDays(1),
                currentMonthStart,
                currentQuarterStart,
                currentQuarterStart.AddMonths(3).AddTicks(-1),
                new DateTime(today.Year, 1, 1),
                new DateTime(today.Year, 12, 31),
                lastWeekEndDate.AddDays(-6),
                lastWeekEndDate,
                currentMonthStart.AddMonths(-1),
                currentMonthStart.AddDays(-1),
                currentQuarterStart.AddMonths(-3),
                currentQuarterStart.AddTicks(-1),
                new DateTime(today.Year - 1, 1, 1),
                new DateTime(today.Year - 1, 12, 31));
        }

        /// <summary>
        /// File and case counts in the period named by type, for one organization or for all. An
        /// unrecognised type gives null, as the other sections do.
        /// </summary>
        public GlobalDashboardDto GetFilesCountStats(string? type, DateTime? from, DateTime? to, Guid? organization)
        {
            // Rolling windows count back from this instant, not from midnight. Monthly means the
            // last 30 days, not the calendar month; lastmonth gives the calendar month.
            var now = DateTime.UtcNow;
            var dates = CalculateDates();
            (DateTime? start, DateTime? end) window;
            switch (type?.ToLower())
            {
                // No type means no window; the open ends below then cover all of time.
                case null:
                    window = (null, null);
                    break;
                case "daily":
                    window = (now.AddDays(-1), now);
                    break;
                case "weekly":
                    window = (now.AddDays(-7), now);
                    break;
                case "monthly":
                    window = (now.AddDays(-30), now);
                    break;
                case "quarterly":
                    window = (now.AddDays(-90), now);
                    break;
                case "yearly":
                    window = (now.AddDays(-365), now);
                    break;
                case "yesterday":
                    // Runs from yesterday's midnight to the last tick before today's midnight.
                    window = (now.Date.AddDays(-1), now.Date.AddTicks(-1));
                    break;
                case "lastweek":
                    // CalculateDates gives this end, and the last month and last year ends, as
                    // midnight of the last day. Adding one day less one tick takes in that whole
                    // day. The last quarter end is already a last tick, so it is used as is.
                    window = (dates.lastWeekStartDate, dates.lastWeekEndDate.AddDays(1).AddTicks(-1));
                    break;
                case "lastmonth":
                    window = (dates.previousMonthStartDate, dates.previousMonthEndDate.AddDays(1).AddTicks(-1));
                    break;
                case "lastquarter":
                    window = (dates.previousQuarterStart, dates.previousQuarterEnd);
                    break;
                case "lastyear":
                    window = (dates.last_Year_StartDate, dates.last_Year_EndDate.AddDays(1).AddTicks(-1));
                    break;
                case "custom":
                    // Uses from and to as given, and either may be null, leaving that side open.
                    // Every other type ignores them.
                    window = (from, to);
                    break;
                default:
                    return null;
            }

            // Open ends become DateTime.MinValue and MaxValue. Both comparisons below are
            // inclusive, so a record stamped exactly at a bound is counted.
            var start = window.start ?? DateTime.MinValue;
            var end = window.end ?? DateTime.MaxValue;
            // A null organization drops the owner filter. Reports match through their police
            // template's UserId, and cases through their report's template. Both stay unexecuted
            // queries until counted.
            var reports = _context.Reports.Where(x => (organization == null || x.PoliceTemplate.UserId == organization) && x.CreatedAt >= start && x.CreatedAt <= end);
            var cases = _context.Cases.Where(x => (organization == null || x.Report.PoliceTemplate.UserId == organization) && x.CreatedAt >= start && x.CreatedAt <= end);
            // Each Count and Sum here sends its own query. UnVerifiedCases counts every case that
            // is not Verified, so it and VerifiedCases add up to UploadedCasesCount. Templates,
            // cover templates and marketing libraries are filtered directly by their own UserId
            // and CreatedAt.
            return new GlobalDashboardDto
            {
                UploadedFiles = reports.Count(),
                TotalPages = reports.Sum(x => x.TotalPages),
                UploadedCasesCount = cases.Count(),
                ExtractedAutomatically = cases.Count(x => x.CaseExtractionMethod == CaseExtractionMethod.Automatic),
                ExtractedManually = cases.Count(x => x.CaseExtractionMethod == CaseExtractionMethod.Manual),
                VerifiedCases = cases.Count(x => x.VerificationStatus == CaseVerificationStatuses.Verified),
                UnVerifiedCases = cases.Count(x => x.VerificationStatus != CaseVerificationStatuses.Verified),
                Qualified = cases.Count(x => x.QualificationStatus == QualificationStatuses.Qualified),
                UnQualified = cases.Count(x => x.QualificationStatus == QualificationStatuses.UnQualified),
                StandBy = cases.Count(x => x.QualificationStatus == QualificationStatuses.StandBy),
                FinalizedDocumentCount = cases.Count(x => x.Status == CaseStatuses.Finalized),
                Converted = cases.Count(x => x.IsConverted),
                PoliceReportsCount = _context.PoliceTemplates.Count(x => (organization == null || x.UserId == organization) && x.CreatedAt >= start && x.CreatedAt <= end),
                CoverTemplateCount = _context.CoverTemplates.Count(x => (organization == null || x.UserId == organization) && x.CreatedAt >= start && x.CreatedAt <= end),
                MarketingLibraryCount = _context.MarketingLibraries.Count(x => (organization == null || x.UserId == organization) && x.CreatedAt >= start && x.CreatedAt <= end)
            };
        }
    }
}
