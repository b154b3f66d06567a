/*
 * Contract for uploading, listing, fetching, positioning and deleting cover templates, and for
 * viewing one with a case's values.
 */
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Utils;

namespace DataLayer.Repository.CoverTemplateRepo
{
    public interface ICoverTemplateRepository
    {
        /// <summary>
        /// filePath and fileName describe a file already stored; only they are recorded.
        /// </summary>
        Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string filePath, string fileName, Guid userId);
        Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, Guid userId);
        Task<ResponseType> GetAllCoverTemplates(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date);
        Task<ResponseType> GetCoverTemplateById(Guid coverTemplateId, Guid userId);
        /// <summary>
        /// The template id inside the dto ties new coordinates to it.
        /// </summary>
        Task<ResponseType> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto);
        Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto);
    }
}
