/*
 * Cover-template operations: PDF check, upload to a storage path, password-guarded delete,
 * coordinate removal, listing, lookup, update and case-filled view.
 */
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Utils;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.CoverTemplateService
{
    public interface ICoverTemplateService
    {
        /// <summary>
        /// Synchronous, so a controller can reject a non-PDF before calling the upload.
        /// </summary>
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string path, Guid userId);
        Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, string password, Guid userId);
        /// <summary>
        /// Takes only a coordinate id, with no user or password.
        /// </summary>
        Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid);
        Task<ResponseType> GetAllCoverTemplates(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        Task<ResponseType> GetCoverTemplateById(Guid coverTemplateId, Guid userId);
        Task<ResponseType> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto);
        Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto);
    }
}
