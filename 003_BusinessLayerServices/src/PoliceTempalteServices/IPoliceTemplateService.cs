/*
 * Police-report templates: PDF check, upload, lookup, listing, coordinate removal,
 * password-guarded delete and update.
 */
using DataLayer.Dtos.PoliceTemplateDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services.PoliceTempalteServices
{
    public interface IPoliceTemplateService
    {
        bool IsPdfFile(IFormFile file);
        /// <summary>
        /// Takes env and filePath apart; the stored file key is built from filePath.
        /// </summary>
        Task<ResponseType> UploadPoliceTemplate(CreatePoliceTemplateDto createPoliceTemplateDto, string env, string filePath, Guid userId);
        Task<ResponseType> GetTemplateById(Guid templateId, Guid userId);
        Task<ResponseType> GetAllTemplates(Guid userId, int pageNo, int pageSize, string? query);
        Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid);
        /// <summary>
        /// The password may be null here, unlike the other template deletes.
        /// </summary>
        Task<ResponseType> DeleteTemplateById(Guid templateId, string? password, Guid userId);
        Task<ResponseType> UpdatePoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto);
    }
}
