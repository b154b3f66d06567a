/*
 * Returns one page of dashboard reports, newest first, optionally filtered by title, firm name or
 * report-type text, and wraps them in a ResponseType with paging data. The query loads each
 * report's firms, applies the filter, orders by GeneratedAt descending and projects each row to a
 * shape with a formatted date and comma-joined firm names. Any exception becomes a 500 response
 * with null data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DataLayer.Models;
using MailKit;
using GarsaLia.Models;
using DataLayer.Utils;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        public async Task<ResponseType> GetDashboardReports(string? searchTerm, int pageNo, int pageSize, int filterBy)
        {
            try
            {
                // pageNo is zero-based, so page 2 with pageSize 10 skips 20 rows.
                int skip = pageNo * pageSize;

                IQueryable<DashboardReport> query = _context.DashboardReports.Include(r => r.Firms);

                // The filter runs only when there is a search term and filterBy is nonzero. Values
                // other than 1 to 3 leave the query unfiltered.
                if (!string.IsNullOrEmpty(searchTerm) && filterBy != 0)
                {
                    switch (filterBy)
                    {
                        case 1:
                            query = query.Where(q => q.Title.Contains(searchTerm));
                            break;
                        case 2:
                            query = query.Where(q => q.Firms.Any(f => f.FirmName.Contains(searchTerm)));
                            break;
                        case 3:
                            query = query.Where(q => q.ReportTypes.Contains(searchTerm));
                            break;

                        default:
                            break;
                    }
                }

                var reports = await query.OrderByDescending(q => q.GeneratedAt).Skip(skip).Take(pageSize)
                    .Select(q => new
                    {
                        q.Id,
                        q.Title,
                        q.ReportTypes,
                        GeneratedAt = q.GeneratedAt.ToString("MMMM d, yyyy"),
                        FirmNames = string.Join(", ", q.Firms.Select(f => f.FirmName)),
                        q.URL
                    }).ToListAsync();

                // This counts the whole filtered query rather than the fetched page, as a second,
                // synchronous database query.
                int totalRecords = query.Count();
                // For 25 matches, pageNo 1 and pageSize 10, skip is 10 and 25 > 20 gives hasNext
                // true. totalPages is ceil(2.5), which is 3.
                bool hasNext = totalRecords > skip + pageSize;
                bool hasPrevious = pageNo > 0;
                int totalPages = (int)Math.Ceiling((double)totalRecords / pageSize);

                return new ResponseType
                {
                    Data = new
                    {
                        hasNext,
                        hasPrevious,
                        pageNo,
                        totalRecords,
                        totalPages,
                        pageSize,
                        reports,
                    },
                    StatusCode = 200,
                    Title = "Success"
                };

            }
            catch (Exception)
            {
                return new ResponseType { Data = null, StatusCode = 500, Title = "Some Error Occured!" };
            }
        }
    }
}
