using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.Dtos.PrinterPreferencesDtos;
using DataLayer.Utils;
using GarsaLia.Models;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public interface IAdminDashboardRepository
    {
        Task<ResponseType> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null);
        GlobalDashboardDto GetFilesCountStats(string? type, DateTime? from, DateTime? to, Guid? organization);
    }
}

namespace DataLayer.Repository.CaseTypes
{
    public interface ICaseTypeRepo
    {
        Task<ResponseType> GetAllCaseTypes();
    }
}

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

namespace DataLayer.Repository.PrinterPreferencesRepo
{
    public interface IPrinterPreferencesRepository
    {
        Task<ResponseType> CreateOrUpdatePreference(CreatePrinterPreferencesDto dto);
        Task<ResponseType> GetPreference();
    }
}

namespace DataLayer.Repository.SearchCaseRepo
{
    public interface ISearchCaseRepo
    {
        Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentDate, string? qualificationStatus, string? verificationStatus);
    }
}

namespace DataLayer.Repository.UserRepo
{
    public interface IUserRepository
    {
    }
}
