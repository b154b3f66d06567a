/*
 * Cover-letter templates: upload, delete, listing, lookup, update and viewing with case details.
 * An upload first stores the file through TemplateFiles.Store and the object storage service, then
 * records it in the cover-template repository under the built storage path. Deletes check the
 * caller's password through PasswordCheck, with the user loaded by the police-template repository.
 * Placeholder coordinates are also removed through that repository. Other calls forward to the
 * cover-template repository.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Repository.CoverTemplateRepo;
using DataLayer.Repository.PoliceTemplateRepo;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.CoverTemplateService
{
    public class CoverTemplateService : ICoverTemplateService
    {
        /// <summary>
        /// Holds the cover-template records.
        /// </summary>
        private readonly ICoverTemplateRepository _coverTemplateRepository;
        /// <summary>
        /// Used only to load the acting user and to delete coordinates.
        /// </summary>
        private readonly IPoliceTemplateRepository _policeTemplateRepository;
        /// <summary>
        /// Where template files are written before their record is saved.
        /// </summary>
        private readonly IObjectStorageService _objectStorageService;

        public CoverTemplateService(ICoverTemplateRepository coverTemplateRepository, IPoliceTemplateRepository policeTemplateRepository, IObjectStorageService objectStorageService)
        {
            _coverTemplateRepository = coverTemplateRepository;
            _policeTemplateRepository = policeTemplateRepository;
            _objectStorageService = objectStorageService;
        }

        /// <summary>
        /// Delegates the PDF test to TemplateFiles, so all template services decide PDFs the same
        /// way.
        /// </summary>
        public bool IsPdfFile(IFormFile file)
        {
            return TemplateFiles.IsPdfFile(file);
        }

        public async Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string path, Guid userId)
        {
            // Store returns the stored file name or an error response, so storage happens before
            // any database write.
            var (fileName, error) = await TemplateFiles.Store(_objectStorageService, createCoverTemplateDto.CoverTemplate, path);
            // A storage error is returned and no record is made. Otherwise the stored key joins
            // path and name with "/", so path "covers" and name "a.pdf" give "covers/a.pdf".
            return error ?? await _coverTemplateRepository.UploadCoverTemplate(createCoverTemplateDto, path + "/" + fileName, fileName, userId);
        }

        public async Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, string password, Guid userId)
        {
            // The password check runs first; on a mismatch its 403 is returned and the repository
            // delete never runs.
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

        /// <summary>
        /// templateName and date are optional filters passed on unchanged with paging and the owner
        /// id.
        /// </summary>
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

        /// <summary>
        /// The whole view DTO goes to the repository, which pairs the template with case data.
        /// </summary>
        public async Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto)
        {
            return await _coverTemplateRepository.GetCoverTemplateByIdWithCaseDetails(coverLetterViewDto);
        }
    }
}
