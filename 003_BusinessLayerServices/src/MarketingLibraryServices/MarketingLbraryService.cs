/*
 * Marketing library templates, managed the same way as cover templates. An upload stores the PDF
 * through TemplateFiles.Store and the object storage service, then records it under the built
 * path. A delete first loads the caller through the police-template repository and checks their
 * password. Listings and lookup go straight to the marketing-library repository.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.MarketingLibraryDto;
using DataLayer.Repository.MarketingLibraryRepo;
using DataLayer.Repository.PoliceTemplateRepo;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.MarketingLibraryServices
{
    public class MarketingLbraryService : IMarketingLbraryService
    {
        /// <summary>
        /// Owns the marketing library records.
        /// </summary>
        private readonly IMarketingLibraryRepository _marketingLibraryRepository;
        /// <summary>
        /// Here only to load the acting user for the delete's password check.
        /// </summary>
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
        /// <summary>
        /// Receives the uploaded file before any record is written.
        /// </summary>
        private readonly IObjectStorageService _objectStorageService;

        public MarketingLbraryService(IMarketingLibraryRepository marketingLibraryRepository, IPoliceTemplateRepository policeTemplateRepository, IObjectStorageService objectStorageService)
        {
            _marketingLibraryRepository = marketingLibraryRepository;
            _policeTemplateRepository = policeTemplateRepository;
            _objectStorageService = objectStorageService;
        }

        public bool IsPdfFile(IFormFile file)
        {
            return TemplateFiles.IsPdfFile(file);
        }

        public async Task<ResponseType> UploadMarketingLibraryTemplate(CreateMarketingLibraryDto createMarketingLibraryDto, string path, Guid userId)
        {
            // The file is stored first; Store gives back the stored name or an error response.
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createMarketingLibraryDto.MarketingLibraryTemplate, path);
            // An error stops the upload with no record. On success the key is path, "/" and
            // fileName, so "library" and "b.pdf" give "library/b.pdf".
            return error ?? await _marketingLibraryRepository.UploadMarketingLibraryTemplate(createMarketingLibraryDto, path + "/" + fileName, fileName, userId);
        }

        public async Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, string password, Guid userId)
        {
            // A mismatched password gives Refuse's 403 and skips the delete. Only a null result
            // lets the repository remove the item.
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _marketingLibraryRepository.DeleteMarketingLibraryById(marketingLibraryId, userId);
        }

        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date)
        {
            return await _marketingLibraryRepository.GetAllMarketingLibrary(userId, pageNo, pageSize, templateName, date);
        }

        /// <summary>
        /// Unpaged overload returning the user's whole library in one response.
        /// </summary>
        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId)
        {
            return await _marketingLibraryRepository.GetAllMarketingLibrary(userId);
        }

        public async Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId)
        {
            // Looked up by id alone, with no user scoping at this layer.
            return await _marketingLibraryRepository.GetMarketingLibraryById(marketingLibraryId);
        }
    }
}
