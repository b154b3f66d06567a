/*
 * Declares a paged case search for a user, filtered by client name, accident date and statuses.
 */
using DataLayer.Utils;

namespace BusinessLayer.Services.SearchCaseServices
{
    public interface ISearchCaseService
    {
        Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentdDate, string? qualificationStatus, string? verificationStatus);
    }
}
