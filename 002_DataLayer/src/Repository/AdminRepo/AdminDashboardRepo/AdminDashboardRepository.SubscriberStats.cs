/*
 * Builds the admin dashboard's per-subscriber activity rows. It takes the ten most recently
 * created users whose role is named "organization" and keeps those created inside a chosen period.
 * For each one it counts police templates, cover templates, marketing library items and finalized
 * cases created in that same period. A type string picks the period: the rolling cases measure
 * back from the current UTC time, the "last…" cases use whole calendar days, and "custom" uses the
 * caller's bounds. Each case builds the same projection and runs it with ToList, while a null or
 * unknown type yields null instead of a list.
 */
using DataLayer.Dtos.AdminDtos.DashboardDto;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo;

public partial class AdminDashboardRepository : IAdminDashboardRepository
{
    /// <summary>
    /// Returns null for a null or unrecognised type, so callers must check before using the result.
    /// Otherwise it returns a list of at most ten rows, which may be empty. The from and to
    /// arguments are read only by the "custom" case.
    /// </summary>
    private List<ViewSubscriberStats> GetSubscriberStats(string type = null, DateTime? from = null, DateTime? to = null)
    {
        // This only builds a query, and nothing is read until a case calls ToList. Take(10) comes
        // before each case's period filter, so that filter narrows these ten newest organization
        // users rather than choosing ten users from the period. If the newest ten were all created
        // before the period, the result is empty even when older users fall inside it.
        var users = _context.Users
    .Where(x => x.userRole != null && x.userRole.Name == "organization")
    .OrderByDescending(x => x.CreatedAt)
    .Take(10);

        List<ViewSubscriberStats> subscriberStats;

        // Midnight UTC of the current day. Only the lastmonth, lastquarter and lastyear cases read
        // it.
        var today = DateTime.UtcNow.Date;

        // ToLower makes the match ignore case. A null type makes the switch value null, which
        // falls through to default.
        switch (type?.ToLower())
        {
            case "daily":

                // Rolling 24 hours ending now, with both bounds inclusive. The user and each
                // counted item must both have been created inside the window, so a user who signed
                // up earlier appears in no row even with new templates in it.
                // FinalizedDocumentsCount flattens police templates to their reports and then to
                // those reports' cases, so only cases reached through a police template are
                // counted.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= DateTime.UtcNow.AddDays(-1) && c.CreatedAt <= DateTime.UtcNow)
                    })
                    .ToList();
                break;

            case "weekly":
                // Same shape as the daily case with a seven-day window. Run at 10:00 UTC on a
                // Friday, it covers from 10:00 the previous Friday up to now.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= DateTime.UtcNow.AddDays(-7) && c.CreatedAt <= DateTime.UtcNow)
                    })
                    .ToList();
                break;

            case "monthly":
                // A fixed 30 days rather than a calendar month, so the span has the same length
                // whatever month it is run in.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= DateTime.UtcNow.AddDays(-30) && c.CreatedAt <= DateTime.UtcNow)
                    })
                    .ToList();
                break;

            case "quarterly":
                // A fixed 90 days, not the current calendar quarter; the lastquarter case below is
                // the calendar-aligned one.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= DateTime.UtcNow.AddDays(-90) && c.CreatedAt <= DateTime.UtcNow)
                    })
                    .ToList();
                break;

            case "yearly":
                // A fixed 365 days back from now. When the span contains the 29th of February, its
                // start lands one day after the same calendar day of the previous year.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= DateTime.UtcNow.AddDays(-365) && c.CreatedAt <= DateTime.UtcNow)
                    })
                    .ToList();
                break;

            case "yesterday":
                // Midnight UTC at the start of the previous day. Comparing CreatedAt.Date for
                // equality takes that whole day from 00:00 to its last tick, whatever the time is
                // now. Run at 03:00 on a Tuesday, it covers all of Monday.
                var yesterdayStart = DateTime.UtcNow.Date.AddDays(-1);

                subscriberStats = users
                    .Where(x => x.CreatedAt.Date == yesterdayStart)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt.Date == yesterdayStart),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt.Date == yesterdayStart),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt.Date == yesterdayStart),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports.SelectMany(x => x.Cases))
                            .Count(x => x.Status == CaseStatuses.Finalized && x.CreatedAt.Date == yesterdayStart)
                    })
                    .ToList();
                break;
            case "lastweek":
                // The week before this one, Monday to Sunday, as CalculateDates gives it. On a
                // Wednesday, the end is today-3 and the start is today-9.
                var lastWeekStartDate = CalculateDates().lastWeekStartDate;
                var lastWeekEndDate = CalculateDates().lastWeekEndDate;

                // Both ends are compared on CreatedAt.Date and are inclusive, so anything during
                // the end day, up to its last tick, still counts.
                subscriberStats = users
                    .Where(x => x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports.SelectMany(x => x.Cases))
                            .Count(x => x.Status == CaseStatuses.Finalized
                                        && x.CreatedAt.Date >= lastWeekStartDate
                                        && x.CreatedAt.Date <= lastWeekEndDate)
                    })
                    .ToList();
                break;

            case "lastmonth":

                // Built from today, so the month is the current UTC month and not the server's
                // local one.
                var firstDayOfCurrentMonth = new DateTime(today.Year, today.Month, 1);
                // In January, AddMonths(-1) rolls back into December of the previous year, so no
                // separate year arithmetic is needed.
                var previousMonthStartDate = firstDayOfCurrentMonth.AddMonths(-1);
                // The day before the current month's first day is the last day of the previous
                // month, whatever its length. Run in March, the range is the first of February to
                // the 28th, or the 29th in a leap year.
                var previousMonthEndDate = new DateTime(today.Year, today.Month, 1).AddDays(-1);

                subscriberStats = users
                    .Where(x => x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports.SelectMany(x => x.Cases))
                            .Count(x => x.Status == CaseStatuses.Finalized
                                        && x.CreatedAt.Date >= previousMonthStartDate
                                        && x.CreatedAt.Date <= previousMonthEndDate)
                    })
                    .ToList();
                break;

            case "lastquarter":
                // Quarter number 1 to 4 from the month. May gives (5 - 1) / 3 + 1 = 2, and
                // December gives 11 / 3 + 1 = 4.
                int currentQuarter = (today.Month - 1) / 3 + 1;
                int lastQuarterYear = today.Year;
                // Month that opens the quarter before the current one. In quarter 2 this is (2 -
                // 2) * 3 + 1 = 1, January. In quarter 1 it is (1 - 2) * 3 + 1 = -2, which the
                // block below moves into the previous year.
                int lastQuarterStartMonth = (currentQuarter - 2) * 3 + 1;

                // Only quarter 1 reaches here. Adding 12 to -2 gives 10, so the range becomes
                // October to December of last year.
                if (lastQuarterStartMonth <= 0)
                {
                    lastQuarterStartMonth += 12;
                    lastQuarterYear--;
                }

                var previousQuarterStart = new DateTime(lastQuarterYear, lastQuarterStartMonth, 1, 0, 0, 0, DateTimeKind.Utc);
                // Three months on, less one tick, is the last instant of the quarter's final day.
                // From an October start, this is the last tick of the last day of December. The
                // filters compare CreatedAt.Date, which is midnight, so anything on that final day
                // still passes.
                var previousQuarterEnd = previousQuarterStart.AddMonths(3).AddTicks(-1);

                subscriberStats = users
                    .Where(x => x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <=  previousQuarterEnd),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports.SelectMany(x => x.Cases))
                            .Count(x => x.Status == CaseStatuses.Finalized
                                        && x.CreatedAt.Date >= previousQuarterStart
                                        && x.CreatedAt.Date <= previousQuarterEnd)
                    })
                    .ToList();
                break;

            case "lastyear":
                var currentYear = today.Year;
                // The whole calendar year before the current UTC year. Both its first and last day
                // are included through the .Date comparisons below.
                var last_Year_StartDate = new DateTime(currentYear - 1, 1, 1);
                var last_Year_EndDate = new DateTime(currentYear - 1, 12, 31);

                subscriberStats = users
                    .Where(x => x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports.SelectMany(x => x.Cases))
                            .Count(x => x.Status == CaseStatuses.Finalized
                                        && x.CreatedAt.Date >= last_Year_StartDate
                                        && x.CreatedAt.Date <= last_Year_EndDate)
                    })
                    .ToList();
                break;

            case "custom":
                // The bounds are the caller's exact timestamps, inclusive and compared without
                // .Date, so a to value at midnight leaves out the rest of that day. If from or to
                // is null the comparisons are never true, so the list comes back empty rather than
                // null.
                subscriberStats = users
                    .Where(x => x.CreatedAt >= from && x.CreatedAt <= to)
                    .Select(user => new ViewSubscriberStats
                    {
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PoliceTemplateCount = user.policeTemplates.Count(x => x.CreatedAt >= from && x.CreatedAt <= to),
                        CoverTemplateCount = user.CoverTempates.Count(x => x.CreatedAt >= from && x.CreatedAt <= to),
                        MarketingLibraryCount = user.MarketingLibraries.Count(x => x.CreatedAt >= from && x.CreatedAt <= to),
                        FinalizedDocumentsCount = user.policeTemplates
                            .SelectMany(pt => pt.Reports
                            .SelectMany(x => x.Cases))
                            .Count(c => c.Status == CaseStatuses.Finalized && c.CreatedAt >= from && c.CreatedAt <= to)
                    })
                    .ToList();
                break;

            default:
                // Null here, rather than an empty list, is how an unknown period type reaches the
                // caller.
                subscriberStats = null;
                break;
        }

        // Either the list the matching case already read from the database with ToList, or null
        // from the default case.
        return subscriberStats;
    }

}
