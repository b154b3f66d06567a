/*
 * Lists one page of cases for a user, taken from the cases of every report under every police
 * template of the user's parent account, or of the user's own account when it has no parent.
 * Optional filters on client name, accident date and two status strings narrow the query before it
 * is counted and paged. The result is a ResponseType with 200 and paging data, 404 for an empty
 * page, or 500 with the exception message.
 */
using DataLayer.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GarsaLia.Configurations;
using DataLayer.Dtos.SearchCaseDto;
using GarsaLia.Models.PrmsPrmsDbContext;

namespace DataLayer.Repository.SearchCaseRepo
{
    public class SearchCaseRepo : ISearchCaseRepo
    {
        private readonly PrmsDbContext _context;

        public SearchCaseRepo(PrmsDbContext context)
        {
            _context = context;
        }

        public async Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentDate, string? qualificationStatus, string? verificationStatus)
        {
            try
            {
                // A missing user makes the next line throw, which the catch turns into a 500.
                var user = await _context.Users.FindAsync(userId);
                // Sub-users see the cases of their parent, so a parent and its children share one
                // list.
                Guid? parentId = user.ParentId ?? user.Id;
                var query = _context.Users
    .Where(u => u.Id == parentId)
    .SelectMany(user => user.policeTemplates
        .SelectMany(template => template.Reports
            .SelectMany(report => report.Cases
                .Select(caseEntity => new ViewAllSearchCasesDto
                {
                    ReportId = report.Id,
                    FileName = report.Name,
                    CaseId = caseEntity.Id,
                    ClientName = caseEntity.ClientName,
                    CaseNo = caseEntity.CaseNo,
                    AccidentDate = report.ReportDate,
                    Pages = caseEntity.Pages,
                    Verification = caseEntity.VerificationStatus,
                    Qualification = caseEntity.QualificationStatus,
                    IsConverted = caseEntity.IsConverted
                })
            )
        )
    );


                // Apply Filters
                if (!string.IsNullOrEmpty(clientName))
                {
                    // Both sides are lowered, so the match ignores case, and any part of the name
                    // can match.
                    query = query.Where(x => x.ClientName.ToLower().Contains(clientName.ToLower()));
                }

                if (accidentDate.HasValue)
                {
                    var targetDate = accidentDate.Value.Date; // Normalize time

                    // Comparing only the date parts lets a report stamped at any hour of the
                    // chosen day match.
                    query = query.Where(x => x.AccidentDate.Date == targetDate);
                }

                if (!string.IsNullOrEmpty(qualificationStatus))
                {
                    QualificationStatuses? qStatus;
                    // Parsing ignores case, and an unparseable string leaves the filter comparing
                    // against null instead of dropping it.
                    if (!Enum.TryParse<QualificationStatuses>(qualificationStatus, true, out QualificationStatuses parsedQStatus))
                    {
                        qStatus = null;

                    }

                    else
                    {
                        qStatus = parsedQStatus;
                    }

                    query = query.Where(x => qualificationStatus != null && x.Qualification == qStatus);
                }

                if (!string.IsNullOrEmpty(verificationStatus))
                {
                    CaseVerificationStatuses? vStatus;
                    // Same parsing as the qualification filter: case is ignored, and text that is
                    // no valid status compares against null.
                    if (!Enum.TryParse<CaseVerificationStatuses>(verificationStatus, true, out CaseVerificationStatuses parsedVStatus))
                    {
                        vStatus = null;
                    }

                    else
                    {
                        vStatus = parsedVStatus;
                    }

                    query = query.Where(x => verificationStatus != null && x.Verification == vStatus);
                }


                // Pages are zero-based: pageNo 2 with pageSize 10 skips 20 rows.
                int skipRecords = pageNo * pageSize;

                // The filtered query is counted before ordering and paging, so the total covers
                // every matching case.
                int totalCount = query.Count();

                // With 25 matches, pageNo 1 and pageSize 10, 25 > 20 gives hasNext true, and
                // totalPages is ceil(2.5) = 3.
                bool hasNext = totalCount > (skipRecords + pageSize);
                bool hasPrevious = pageNo > 0;

                int totalPages = (int)Math.Ceiling(totalCount / (double)pageSize);



                // Ordered before paging, newest accident date first and the case id settling equal
                // dates, so the pages neither repeat nor miss a case.
                var results = await query.OrderByDescending(x => x.AccidentDate).ThenBy(x => x.CaseId).Skip(skipRecords).Take(pageSize).ToListAsync();

                // A page past the end returns 404 even when totalCount is above zero.
                if (results.Count > 0)
                {
                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Data found.",
                        Data = new
                        {
                            hasNext,
                            hasPrevious,
                            pageNo,
                            totalCount,
                            totalPages,
                            results,
                        }
                    };
                }
                return new ResponseType
                {
                    StatusCode = 404,
                    Title = "Data not found."
                };
            }
            catch (Exception e)
            {
                // Any exception, including a failed lookup or query, is reported with its message
                // as the title.
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = e.Message
                };
            }
        }
    }
}
