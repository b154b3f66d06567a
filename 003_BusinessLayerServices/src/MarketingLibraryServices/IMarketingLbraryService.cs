/*
 * Marketing library operations: PDF check, upload, password-guarded delete, paged or full listing
 * and lookup by id.
 */
using DataLayer.Dtos.MarketingLibraryDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.MarketingLibraryServices
{
    public interface IMarketingLbraryService
    {
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadMarketingLibraryTemplate(CreateMarketingLibraryDto createMarketingLibraryDto, string path, Guid userId);
        Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, string password, Guid userId);
        /// <summary>
        /// The paged, filtered listing.
        /// </summary>
        Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        /// <summary>
        /// An overload that takes only the user and has no paging or filters.
        /// </summary>
        Task<ResponseType> GetAllMarketingLibrary(Guid userId);
        Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId);
    }
}
