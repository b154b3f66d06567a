/*
 * Declares the police template data operations for the layer above: upload with a file name, fetch
 * one or a paged, searched list for a user, delete taking a password, update, and drop one
 * placeholder coordinate by its id.
 */
using DataLayer.Utils;
using GarsaLia.Models;

namespace DataLayer.Repository.PoliceTemplateRepo
{
    public interface IPoliceTemplateRepository
    {
        Task<ResponseType> UploadPoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.CreatePoliceTemplateDto createPoliceTemplateDto, Guid userId, string fileName);
        Task<ResponseType> GetTemplateById(Guid templateId, Guid userId);
        Task<ResponseType> GetAllTemplates(Guid userId, int pageNo, int pageSize, string query);
        Task<User> GetUserAsync(Guid userId);
        Task<ResponseType> DeleteTemplateById(Guid templateId, String password, Guid userId);
        Task<ResponseType> UpdatePoliceTemplate(DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto);
        Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid);
    }
}
