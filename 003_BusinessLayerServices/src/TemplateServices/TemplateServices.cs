using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Dtos.MarketingLibraryDto;
using DataLayer.Dtos.PlaceHolderDto;
using DataLayer.Dtos.PoliceTemplateDto;
using DataLayer.Repository.CoverTemplateRepo;
using DataLayer.Repository.MarketingLibraryRepo;
using DataLayer.Repository.PlaceHolderRepo;
using DataLayer.Repository.PoliceTemplateRepo;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services
{
    public static class TemplateFiles
    {
        public static bool IsPdfFile(IFormFile file)
        {
            return file != null && string.Equals(Path.GetExtension(file.FileName), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores an uploaded template under its folder with a time-stamped name; answers the file
        /// name, or null with the storage error.
        /// </summary>
        public static async Task<(string? fileName, ResponseType? error)> Store(IObjectStorageService objectStorageService, IFormFile file, string folder)
        {
            string fileName = $"{Path.GetFileNameWithoutExtension(file.FileName)}_{DateTime.Now:yyyyMMddHHmmssfff}{Path.GetExtension(file.FileName)}";
            dynamic res = await objectStorageService.CreateObject(folder, file, fileName);
            if (res.StatusCode != 200)
            {
                return (null, new ResponseType { StatusCode = 500, Title = res.Message });
            }
            return (fileName, null);
        }
    }
}

namespace BusinessLayer.Services.PoliceTempalteServices
{
    public interface IPoliceTemplateService
    {
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadPoliceTemplate(CreatePoliceTemplateDto createPoliceTemplateDto, string env, string filePath, Guid userId);
        Task<ResponseType> GetTemplateById(Guid templateId, Guid userId);
        Task<ResponseType> GetAllTemplates(Guid userId, int pageNo, int pageSize, string? query);
        Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid);
        Task<ResponseType> DeleteTemplateById(Guid templateId, string? password, Guid userId);
        Task<ResponseType> UpdatePoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto);
    }

    public class PoliceTemplateService : IPoliceTemplateService
    {
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
        private readonly IObjectStorageService _objectStorageService;

        public PoliceTemplateService(IPoliceTemplateRepository policeTemplateRepository, IObjectStorageService objectStorageService)
        {
            _policeTemplateRepository = policeTemplateRepository;
            _objectStorageService = objectStorageService;
        }

        public bool IsPdfFile(IFormFile file)
        {
            return TemplateFiles.IsPdfFile(file);
        }

        public async Task<ResponseType> UploadPoliceTemplate(CreatePoliceTemplateDto createPoliceTemplateDto, string env, string filePath, Guid userId)
        {
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createPoliceTemplateDto.PoliceTemplate, filePath);
            if (error != null)
            {
                return error;
            }
            createPoliceTemplateDto.FilePath = filePath + "/" + fileName;
            return await _policeTemplateRepository.UploadPoliceTemplate(createPoliceTemplateDto, userId, fileName);
        }

        public async Task<ResponseType> GetTemplateById(Guid templateId, Guid userId)
        {
            return await _policeTemplateRepository.GetTemplateById(templateId, userId);
        }

        public async Task<ResponseType> GetAllTemplates(Guid userId, int pageNo, int pageSize, string? query)
        {
            return await _policeTemplateRepository.GetAllTemplates(userId, pageNo, pageSize, query);
        }

        public async Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid)
        {
            return await _policeTemplateRepository.DeleteCoordinatesForPlaceHolder(coordinateid);
        }

        public async Task<ResponseType> DeleteTemplateById(Guid templateId, string? password, Guid userId)
        {
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _policeTemplateRepository.DeleteTemplateById(templateId, password, userId);
        }

        public async Task<ResponseType> UpdatePoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto)
        {
            return await _policeTemplateRepository.UpdatePoliceTemplate(updatePoliceTemplateDto);
        }
    }
}

namespace BusinessLayer.Services.PlaceHolderServices
{
    public interface IPlaceHolderService
    {
        Task<ResponseType> CreatePlaceHolder(CreatePlaceHolderDto createPlaceHolderDto, Guid userId);
        Task<ResponseType> DeletePlaceHolderById(Guid placeholderId, string password, Guid userId);
        Task<ResponseType> UpdatePlaceHolderById(UpdatePlaceHolderDto updatePlaceHolderDto);
        Task<ResponseType> GetPlaceHolder(Guid userId, Guid placeholderId);
        Task<ResponseType> GetAllPlaceHolders(Guid userId, int pageNo, int pageSize, string? placeholderName);
    }

    public class PlaceHolderService : IPlaceHolderService
    {
        private readonly IPlaceHolderRepository _placeHolderRepository;
        private readonly IPoliceTemplateRepository _policeTemplateRepository;

        public PlaceHolderService(IPlaceHolderRepository placeHolderRepository, IPoliceTemplateRepository policeTemplateRepository)
        {
            _placeHolderRepository = placeHolderRepository;
            _policeTemplateRepository = policeTemplateRepository;
        }

        public async Task<ResponseType> CreatePlaceHolder(CreatePlaceHolderDto createPlaceHolderDto, Guid userId)
        {
            return await _placeHolderRepository.CreatePlaceHolder(createPlaceHolderDto, userId);
        }

        public async Task<ResponseType> DeletePlaceHolderById(Guid placeholderId, string password, Guid userId)
        {
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _placeHolderRepository.DeletePlaceHolderById(placeholderId, userId);
        }

        public async Task<ResponseType> UpdatePlaceHolderById(UpdatePlaceHolderDto updatePlaceHolderDto)
        {
            return await _placeHolderRepository.UpdatePlaceHolderById(updatePlaceHolderDto);
        }

        public async Task<ResponseType> GetPlaceHolder(Guid userId, Guid placeholderId)
        {
            return await _placeHolderRepository.GetPlaceHolder(userId, placeholderId);
        }

        public async Task<ResponseType> GetAllPlaceHolders(Guid userId, int pageNo, int pageSize, string? placeholderName)
        {
            return await _placeHolderRepository.GetAllPlaceHolders(userId, pageNo, pageSize, placeholderName);
        }
    }
}

namespace BusinessLayer.Services.CoverTemplateService
{
    public interface ICoverTemplateService
    {
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string path, Guid userId);
        Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, string password, Guid userId);
        Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid);
        Task<ResponseType> GetAllCoverTemplates(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        Task<ResponseType> GetCoverTemplateById(Guid coverTemplateId, Guid userId);
        Task<ResponseType> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto);
        Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto);
    }

    public class CoverTemplateService : ICoverTemplateService
    {
        private readonly ICoverTemplateRepository _coverTemplateRepository;
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
        private readonly IObjectStorageService _objectStorageService;

        public CoverTemplateService(ICoverTemplateRepository coverTemplateRepository, IPoliceTemplateRepository policeTemplateRepository, IObjectStorageService objectStorageService)
        {
            _coverTemplateRepository = coverTemplateRepository;
            _policeTemplateRepository = policeTemplateRepository;
            _objectStorageService = objectStorageService;
        }

        public bool IsPdfFile(IFormFile file)
        {
            return TemplateFiles.IsPdfFile(file);
        }

        public async Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string path, Guid userId)
        {
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createCoverTemplateDto.CoverTemplate, path);
            return error ?? await _coverTemplateRepository.UploadCoverTemplate(createCoverTemplateDto, path + "/" + fileName, fileName, userId);
        }

        public async Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, string password, Guid userId)
        {
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _coverTemplateRepository.DeleteCoverTemplateById(coverTemplateId, userId);
        }

        /// <summary>
        /// Cover-template coordinates are Coordinate rows too, removed as a police template's are.
        /// </summary>
        public async Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid)
        {
            return await _policeTemplateRepository.DeleteCoordinatesForPlaceHolder(coordinateid);
        }

        public async Task<ResponseType> GetAllCoverTemplates(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date)
        {
            return await _coverTemplateRepository.GetAllCoverTemplates(userId, pageNo, pageSize, templateName, date);
        }

        public async Task<ResponseType> GetCoverTemplateById(Guid coverTemplateId, Guid userId)
        {
            return await _coverTemplateRepository.GetCoverTemplateById(coverTemplateId, userId);
        }

        public async Task<ResponseType> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto)
        {
            return await _coverTemplateRepository.UpdateCoverTemplate(updateCoverTemplateDto);
        }

        public async Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto)
        {
            return await _coverTemplateRepository.GetCoverTemplateByIdWithCaseDetails(coverLetterViewDto);
        }
    }
}

namespace BusinessLayer.Services.MarketingLibraryServices
{
    public interface IMarketingLbraryService
    {
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadMarketingLibraryTemplate(CreateMarketingLibraryDto createMarketingLibraryDto, string path, Guid userId);
        Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, string password, Guid userId);
        Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        Task<ResponseType> GetAllMarketingLibrary(Guid userId);
        Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId);
    }

    public class MarketingLbraryService : IMarketingLbraryService
    {
        private readonly IMarketingLibraryRepository _marketingLibraryRepository;
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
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
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createMarketingLibraryDto.MarketingLibraryTemplate, path);
            return error ?? await _marketingLibraryRepository.UploadMarketingLibraryTemplate(createMarketingLibraryDto, path + "/" + fileName, fileName, userId);
        }

        public async Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, string password, Guid userId)
        {
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _marketingLibraryRepository.DeleteMarketingLibraryById(marketingLibraryId, userId);
        }

        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date)
        {
            return await _marketingLibraryRepository.GetAllMarketingLibrary(userId, pageNo, pageSize, templateName, date);
        }

        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId)
        {
            return await _marketingLibraryRepository.GetAllMarketingLibrary(userId);
        }

        public async Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId)
        {
            return await _marketingLibraryRepository.GetMarketingLibraryById(marketingLibraryId);
        }
    }
}
