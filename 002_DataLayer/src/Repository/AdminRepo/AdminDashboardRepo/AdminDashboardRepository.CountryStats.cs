using AutoMapper;
using AutoMapper.QueryableExtensions;
using DataLayer.Dtos.AdminDtos.DashboardDto;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        /// <summary>
        /// Counts organization users per Country within the window picked by type. A country with
        /// no signups in the window gets no row.
        /// </summary>
        private List<ViewCountryStats> GetCountryStats(string type = null, DateTime? from = null, DateTime? to = null)
        {
            List<ViewCountryStats> viewCountryStats;

            // Users without a role are left out. The query runs only at each branch's ToList.
            var Users = _context.Users.Where(x => x.userRole != null && x.userRole.Name == "organization");
            var today = DateTime.UtcNow.Date;
            switch (type)
            {
                // A missing type falls through to the daily window.
                case null:
                case "daily":
                    // These windows roll back from the current time: 24 hours, not the calendar
                    // day. Weekly, monthly, quarterly and yearly use fixed 7, 30, 90 and 365 day
                    // spans.
                    viewCountryStats = Users.Where(x => x.CreatedAt >= System.DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= System.DateTime.UtcNow).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "weekly":
                    viewCountryStats = Users.Where(x => x.CreatedAt >= System.DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= System.DateTime.UtcNow).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "monthly":
                    viewCountryStats = Users.Where(x => x.CreatedAt >= System.DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= System.DateTime.UtcNow).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "quarterly":
                    viewCountryStats = Users.Where(x => x.CreatedAt >= System.DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= System.DateTime.UtcNow).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "yearly":
                    viewCountryStats = Users.Where(x => x.CreatedAt >= System.DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= System.DateTime.UtcNow).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "yesterday":
                    var yesterdayStart = DateTime.UtcNow.Date.AddDays(-1);
                    // Comparing CreatedAt.Date ignores the time of day, so the whole previous UTC
                    // calendar day is counted.
                    viewCountryStats = Users.Where(x => x.CreatedAt.Date == yesterdayStart).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "lastweek":
                    // The week before this one, Monday to Sunday, as CalculateDates gives it. On a
                    // Wednesday this is today minus 9 to today minus 3.
                    var lastWeekStart = CalculateDates().lastWeekStartDate; // Start of last week (Monday)
                    var lastWeekEnd = CalculateDates().lastWeekEndDate;     // End of last week (Sunday)
                    viewCountryStats = Users.Where(x => x.CreatedAt.Date >= lastWeekStart && x.CreatedAt.Date <= lastWeekEnd).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "lastmonth":
                    // On 15 March this gives 1 February to the last day of February. Comparing by
                    // date includes the whole end day.
                    var previousMonthStart = new DateTime(today.Year, today.Month, 1).AddMonths(-1); // Start of the previous month
                    var previousMonthEnd = new DateTime(today.Year, today.Month, 1).AddDays(-1);     // End of the previous month
                    viewCountryStats = Users.Where(x => x.CreatedAt.Date >= previousMonthStart && x.CreatedAt.Date <= previousMonthEnd).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "lastquarter":
                    // Calculate the previous quarter based on the current month
                    // Months 1-3 give quarter 1 and months 4-6 give quarter 2; for example, May
                    // (5) gives (5-1)/3+1 = 2.
                    var currentQuarter = (today.Month - 1) / 3 + 1; // Determine which quarter the current month is in
                    var currentYear = today.Year;

                    // Step back one quarter
                    var previousQuarterNumber = currentQuarter - 1;
                    var previousQuarterYear = currentYear;

                    // If the quarter number goes below 1, that means we're in the previous year
                    if (previousQuarterNumber <= 0)
                    {
                        // In January to March the quarter becomes 4 of the year before, so the
                        // start month is 4*3-2 = 10, which is 1 October.
                        previousQuarterNumber += 4;
                        previousQuarterYear--;
                    }

                    // First day of the previous quarter
                    var previousQuarterStart = new DateTime(previousQuarterYear, (previousQuarterNumber * 3) - 2, 1, 0, 0, 0, DateTimeKind.Utc);

                    // Last day of the previous quarter (3 months later, minus 1 tick)
                    var previousQuarterEnd = previousQuarterStart.AddMonths(3).AddTicks(-1);

                    // The end is the last tick of the quarter's final day, so comparing by date
                    // keeps that whole day.
                    viewCountryStats = Users.Where(x => x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "lastyear":
                    var last_Year_StartDate = new DateTime(today.Year - 1, 1, 1); // Start of the last year
                    var last_Year_EndDate = new DateTime(today.Year - 1, 12, 31); // End of the last year
                    // Comparing by date keeps all of 31 December.
                    viewCountryStats = Users.Where(x => x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                case "custom":
                    // The full timestamps are compared here, so a to value at midnight leaves out
                    // signups later that day. If from or to is null, the comparison is false and
                    // the list comes back empty.
                    viewCountryStats = Users.Where(x => x.CreatedAt >= from && x.CreatedAt <= to).GroupBy(user => user.Country).Select(group => new ViewCountryStats
                                         {
                                             Country = group.Key, // Get the Country name (the key of the group)
                                             UserCount = group.Count() // Count the number of users in this group
                                         }).ToList();

                    break;

                default:
                    // An unrecognised type returns null rather than an empty list, so callers must
                    // check for null.
                    viewCountryStats = null;
                    break;
            }

            return viewCountryStats;
        }


    }
}
