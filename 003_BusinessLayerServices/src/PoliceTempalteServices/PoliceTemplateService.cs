/*
 * Police-report templates, with the police-template repository as their main store. An upload
 * writes the PDF through TemplateFiles.Store, sets the DTO's FilePath to the storage key, then
 * passes the DTO to the repository. Deletes run PasswordCheck against the acting user loaded from
 * the same repository. The other operations forward to it.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.PoliceTemplateDto;
using DataLayer.Repository.PoliceTemplateRepo;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.PoliceTempalteServices
{
    public class PoliceTemplateService : IPoliceTemplateService
    {
        /// <summary>
        /// Used for template records, coordinate deletes and loading the acting user.
        /// </summary>
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
        /// <summary>
        /// Receives template files before their record is written.
        /// </summary>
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
            // Storage runs first; on failure no record is written.
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createPoliceTemplateDto.PoliceTemplate, filePath);
            if (error != null)
            {
                return error;
            }
            // The key goes into the DTO rather than a separate argument, so it must be set before
            // the repository call reads it. Example: "police" and "c.pdf" give "police/c.pdf".
            createPoliceTemplateDto.FilePath = filePath + "/" + fileName;
            // fileName is also passed alone, so the repository has both the plain name and the
            // full key.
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
            // The check comes first and its 403 stops the delete. On a match the same password is
            // still passed to the repository's delete.
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _policeTemplateRepository.DeleteTemplateById(templateId, password, userId);
        }

        public async Task<ResponseType> UpdatePoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto)
        {
            // The update DTO is passed through whole.
            return await _policeTemplateRepository.UpdatePoliceTemplate(updatePoliceTemplateDto);
        }
    }
}
