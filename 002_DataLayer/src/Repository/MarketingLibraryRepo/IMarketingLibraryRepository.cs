/*
 * Contract implemented by MarketingLibraryRepository for storing, deleting, listing and fetching
 * marketing library entries, each answered with the ResponseType envelope.
 */
using DataLayer.Dtos.MarketingLibraryDto;
using DataLayer.Utils;

namespace DataLayer.Repository.MarketingLibraryRepo
{
    public interface IMarketingLibraryRepository
    {
        Task<ResponseType> UploadMarketingLibraryTemplate(CreateMarketingLibraryDto createMarketingLibraryDto, string filePath, string fileName, Guid userId);
        Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, Guid userId);
        Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        /// <summary>
        /// The unpaged overload returns the owner's whole list, without filters.
        /// </summary>
        Task<ResponseType> GetAllMarketingLibrary(Guid userId);
        Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId);
    }
}
