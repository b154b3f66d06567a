/*
 * Forwards case searches unchanged to the injected case repository, which applies the user, the
 * paging and the optional filters and builds the ResponseType.
 */
using DataLayer.Utils;
using DataLayer.Repository.SearchCaseRepo;

namespace BusinessLayer.Services.SearchCaseServices
{
    public class SearchCaseService : ISearchCaseService
    {
        private readonly ISearchCaseRepo _searchCaseRepo;

        public SearchCaseService(ISearchCaseRepo searchCaseRepo)
        {
            _searchCaseRepo = searchCaseRepo;
        }

        /// <summary>
        /// Null filter arguments are passed on as given, and the repository decides how they narrow
        /// the results.
        /// </summary>
        public async Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentdDate, string? qualificationStatus, string? verificationStatus)
        {
            return await _searchCaseRepo.GetAllCases(userId, pageNo, pageSize, clientName, accidentdDate, qualificationStatus, verificationStatus);
        }
    }
}
