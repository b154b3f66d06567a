/*
 * Counts users with the organization role for an admin dashboard, split into active, blocked,
 * expired and renewed, and can limit the count to users created within a period chosen by a type
 * string. The method builds one base query of these users. Each branch of the switch applies the
 * same four filters, plus its own window on the creation date, and the four counts are then copied
 * into a ViewDashboardStats. Rolling periods measure back from the current UTC instant. Calendar
 * periods (yesterday, last week, last month, last quarter, last year) compare the date part of
 * CreatedAt against fixed day bounds, and the last-week bounds come from CalculateDates.
 */
using System;
using System.Linq;


using DataLayer.Dtos.AdminDtos.DashboardDto;
using GarsaLia.Configurations;


namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        /// <summary>
        /// The type string is matched without regard to case, and a null type means no date limit.
        /// Only the "custom" branch reads from and to. Any other string matches no case, so all
        /// four counts stay 0.
        /// </summary>
        private ViewDashboardStats GetSubscriberCountStats(string type = null, DateTime? from = null, DateTime? to = null)
        {
            // The base query keeps users whose role is named exactly "organization", and the null
            // check leaves out users with no role. Each Count below runs its own pass over this
            // query, so one call makes four separate counts.
            var initialSub = _context.Users.Where(x => x.userRole != null && x.userRole.Name == "organization");
            var result = new ViewDashboardStats();
            var activeSubscribers = 0;
            var blockedSubscribers = 0;
            var expiredSubscribers = 0;
            var renewedSubscribers = 0;
            // Today's UTC date at midnight, used as the anchor for lastmonth, lastquarter and
            // lastyear.
            var currentDate = DateTime.UtcNow.Date;
            // ToLower makes "Weekly" and "WEEKLY" both pick the weekly branch. A null type stays
            // null through ?. and reaches case null.
            switch (type?.ToLower())
            {
                case "daily":
                    {
                        // Daily is a rolling 24 hours, not the calendar day, so a user created 23
                        // hours ago counts even if that was yesterday's date. Active and blocked
                        // split on Status, while expired and renewed look only at the payment with
                        // the latest CreatedAt, so one user can count as both active and renewed.
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow));
                        // Expired means the most recent payment's EndDate is already past.
                        // Renewed, on the next line, means that EndDate is still in the future and
                        // the user has at least one payment. An EndDate exactly equal to the
                        // current instant falls into neither count.
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-1) && x.CreatedAt <= DateTime.UtcNow));
                    }
                    break;
                case "weekly":
                    {
                        // These are the daily filters with the window widened to 7 days back from
                        // now. Monthly, quarterly and yearly below use 30, 90 and 365 days, so
                        // "monthly" is not a calendar month.
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-7) && x.CreatedAt <= DateTime.UtcNow));
                    }
                    break;
                case "monthly":
                    {
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-30) && x.CreatedAt <= DateTime.UtcNow));
                    }
                    break;
                case "quarterly":
                    {
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-90) && x.CreatedAt <= DateTime.UtcNow));
                    }
                    break;
                case "yearly":
                    {
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= DateTime.UtcNow.AddDays(-365) && x.CreatedAt <= DateTime.UtcNow));
                    }
                    break;
                case "yesterday":
                    {
                        // This is midnight UTC at the start of yesterday. Comparing CreatedAt.Date
                        // to it matches any time during that one UTC day, unlike the rolling daily
                        // window.
                        var yesterdayStart = DateTime.UtcNow.Date.AddDays(-1);
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt.Date == yesterdayStart));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt.Date == yesterdayStart));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt.Date == yesterdayStart));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt.Date == yesterdayStart));
                    }
                    break;
                case "lastweek":
                    {
                        // The week before this one, Monday to Sunday, as CalculateDates gives it.
                        // On a Wednesday it runs from today−9 to today−3.
                        var lastWeekStartDate = CalculateDates().lastWeekStartDate;
                        var lastWeekEndDate = CalculateDates().lastWeekEndDate;
                        // The bounds are compared with CreatedAt.Date, so a user created late on
                        // the end day still falls inside the week.
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt.Date >= lastWeekStartDate && x.CreatedAt.Date <= lastWeekEndDate));
                    }
                    break;
                case "lastmonth":
                    {
                        // If the current month is 3, the start is day 1 of month 2. In month 1,
                        // AddMonths(-1) rolls back to December of the previous year. The end, on
                        // the next line, is the day before the 1st of this month, which is the
                        // last day of the previous month whatever its length.
                        var previousMonthStartDate = new DateTime(currentDate.Year, currentDate.Month, 1).AddMonths(-1);
                        var previousMonthEndDate = new DateTime(currentDate.Year, currentDate.Month, 1).AddDays(-1);
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt.Date >= previousMonthStartDate && x.CreatedAt.Date <= previousMonthEndDate));
                    }
                    break;

                case "lastquarter":
                    {

                        // This is the quarter of the current month: month 5 gives (5−1)/3+1 = 2.
                        int quarterNumber = (currentDate.Month - 1) / 3 + 1;
                        int previousQuarterStartYear = currentDate.Year;
                        // The first month of the previous quarter. Quarter 2 gives (2−2)*3+1 = 1,
                        // January. Quarter 1 gives −2, and the next step wraps it to 10, October
                        // of the previous year.
                        int previousQuarterStartMonth = (quarterNumber - 2) * 3 + 1;
                        if (previousQuarterStartMonth <= 0)
                        {
                            previousQuarterStartMonth += 12;
                            previousQuarterStartYear -= 1;
                        }
                        var previousQuarterStart = new DateTime(previousQuarterStartYear, previousQuarterStartMonth, 1, 0, 0, 0, DateTimeKind.Utc);
                        // The end is one tick before the next quarter starts, the last instant of
                        // the previous quarter. Because CreatedAt.Date is at midnight, every day
                        // of the quarter's last month passes the <= test. For example, if the
                        // current quarter is 2, the window runs from day 1 of month 1 to the last
                        // tick of the last day of month 3.
                        var previousQuarterEnd = previousQuarterStart.AddMonths(3).AddTicks(-1);
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt.Date >= previousQuarterStart && x.CreatedAt.Date <= previousQuarterEnd));
                    }
                    break;
                case "lastyear":
                    {
                        // The window is the whole previous calendar year. Comparing on
                        // CreatedAt.Date keeps users created at any time on its last day.
                        var last_Year_StartDate = new DateTime(currentDate.Year - 1, 1, 1);
                        var last_Year_EndDate = new DateTime(currentDate.Year - 1, 12, 31);
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && (x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt.Date >= last_Year_StartDate && x.CreatedAt.Date <= last_Year_EndDate));
                    }
                    break;
                case "custom":
                    {
                        // Custom compares the full CreatedAt timestamp, with both ends inclusive.
                        // If from or to is null, the lifted comparison is false, so every count in
                        // this branch is 0.
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active && (x.CreatedAt >= from && x.CreatedAt <= to));
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked && (x.CreatedAt >= from && x.CreatedAt <= to));
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow && ((x.CreatedAt >= from && x.CreatedAt <= to)));
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow && (x.CreatedAt >= from && x.CreatedAt <= to));
                    }
                    break;
                case null:
                    {
                        // With no period, the four filters run over all organization users,
                        // whatever their creation date.
                        activeSubscribers = initialSub.Count(x => x.Status == UserStatuses.Active);
                        blockedSubscribers = initialSub.Count(x => x.Status == UserStatuses.Blocked);
                        expiredSubscribers = initialSub.Count(x => x.payments != null && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate < DateTime.UtcNow);
                        renewedSubscribers = initialSub.Count(x => x.payments != null && x.payments.Count >= 1 && x.payments.OrderByDescending(c=> c.CreatedAt).FirstOrDefault().EndDate > DateTime.UtcNow);
                    }
                    break;
            }
            // Counts left at 0 by an unmatched type are returned as they are, and nothing tells
            // that apart from a period with no matching users.
            result.ActiveSubscribers = activeSubscribers;
            result.BlockedSubscribers = blockedSubscribers;
            result.ExpiredSubscribers = expiredSubscribers;
            result.RenewedSubscribers = renewedSubscribers;
            return result;
        }
    }
}
