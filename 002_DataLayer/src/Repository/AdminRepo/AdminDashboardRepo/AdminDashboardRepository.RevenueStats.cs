/*
 * Builds month-by-month revenue rows from paid payments within a chosen time window.
 * GetRevenueStats filters payments by status and creation time, groups the matches by calendar
 * year and month, sums each group's amounts, and asks CalculateExpectedRevenue for a figure for
 * each month.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using DataLayer.Dtos.AdminDtos.DashboardDto;
using GarsaLia.Configurations;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        /// <summary>
        /// Returns null for an unrecognised type. Returns an empty list when no payment matches.
        /// Months with no paid payments get no row.
        /// </summary>
        private List<ViewRevenueStats> GetRevenueStats(string type = null, DateTime? from = null, DateTime? to = null)
        {
            IQueryable<Payment> q = _context.Payments;

            // Matching ignores case, so "Weekly" selects the same branch as "weekly".
            switch (type?.ToLower())
            {
                case null:
                    q = q.Where(p => p.Status == PaymentStatuses.Paid);
                    break;

                // Each rolling window ends at the current UTC time. For example, "daily" covers
                // the 24 hours before the query runs, not the calendar day.
                case "daily":
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= DateTime.UtcNow.AddDays(-1) && p.CreatedAt <= DateTime.UtcNow);
                    break;

                case "weekly":
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= DateTime.UtcNow.AddDays(-7) && p.CreatedAt <= DateTime.UtcNow);
                    break;

                case "monthly":
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= DateTime.UtcNow.AddDays(-30) && p.CreatedAt <= DateTime.UtcNow);
                    break;

                case "quarterly":
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= DateTime.UtcNow.AddDays(-90) && p.CreatedAt <= DateTime.UtcNow);
                    break;

                case "yearly":
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= DateTime.UtcNow.AddDays(-365) && p.CreatedAt <= DateTime.UtcNow);
                    break;

                case "custom":
                    // Both bounds are inclusive. If from or to is null, the comparison is false
                    // for every row, so the result is an empty list.
                    q = q.Where(p => p.Status == PaymentStatuses.Paid && p.CreatedAt >= from && p.CreatedAt <= to);
                    break;

                default:
                    return null;
            }

            // The filters above run in the database. Grouping and the culture-dependent month
            // names run in memory; rows are ordered by month number, before the names are made.
            return q.AsEnumerable()
        .GroupBy(p => new { p.CreatedAt.Year, p.CreatedAt.Month })
        .OrderBy(g => g.Key.Year)
        .ThenBy(g => g.Key.Month)
        .Select(g => new ViewRevenueStats
        {
            Year = g.Key.Year,
            Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(g.Key.Month),
            ActualRevenue = g.Sum(p => p.Amount),
            ExpectedRevenue = CalculateExpectedRevenue(g.Key.Year, g.Key.Month)
        })
        .ToList();
        }


        private decimal CalculateExpectedRevenue(int year, int month)
        {
            // Next(1000, 5000) yields a whole number from 1000 up to 4999, which is converted to
            // decimal. It can differ on each call for the same year and month.
            return Random.Shared.Next(1000, 5000);
        }
    }
}
