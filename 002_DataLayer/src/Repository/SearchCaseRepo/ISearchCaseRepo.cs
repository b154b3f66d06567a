/*
 * Declares a paged case search filtered by optional client name, accident date and statuses.
 */
using DataLayer.Utils;

namespace DataLayer.Repository.SearchCaseRepo
{
    public interface ISearchCaseRepo
    {
        Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentDate, string? qualificationStatus, string? verificationStatus);
    }
}
