using DataLayer.Dtos.FileDto;
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.ReportDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;
using GarsaLia.Configurations;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BusinessLayer.Services
{
    public interface IReportService
    {
        bool IsPdfFile(IFormFile file);
        Task<ResponseType> UploadReport(UploadReportDto uploadReportDto, string reportPath, Guid userId);
        Task<ResponseType> Cancel(Guid ReportId);
        Task<ResponseType> Avoid(AvoidReportDto dto, Guid userId);
    }
}

namespace BusinessLayer.Services.FileServices
{
    public interface IFileService
    {
        Task<ResponseType> GetAllFiles(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? accidentDate);
        Task<ResponseType> UpdateQualification(Guid caseId, UpdateQualificationDto updateQualificationDto, Guid userId);
        Task<ResponseType> ViewReportById(Guid reportId, int pageNo, int pageSize);
        Task<ResponseType> VerifyCase(Guid caseId, Guid userId);
        Task<ResponseType> ConvertCase(Guid caseId);
        Task<ResponseType> QualifyCase(Guid caseId, QualificationStatuses status, Guid userId, string message);
        Task<ResponseType> AddNewPassenger(AddNewPassengerDto addNewPassengerDto);
        Task<ResponseType> UpdatePassenger(Guid caseId, UpdatePassengerDto updatePassengerDto);
        Task<ResponseType> RemovePassenger(Guid caseId, RemovePassengerDto removePassengerDto);
        Task<ResponseType> UpdateCaseType(Guid caseId, UpdateCaseTypeDto updateCaseTypeDto);
        Task<ResponseType> ViewCaseById(Guid caseId);
        Task<ResponseType> FinalizeBulkCases(List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> flist);
        Task<ResponseType> FinalizeCase(List<DataLayer.Dtos.FileDto.FinalizeCaseDtos.FinalizeCaseDto2> finalizeCaseDto);
        Task<ResponseType> UpdateCaseDetails(Guid caseId, JObject caseData);
        Task<ResponseType> AddManualCase(DataLayer.Dtos.CaseDtos.AddMannualCaseDto dto);
        Task<ResponseType> ViewReportForNewCaseById(Guid reportId);
    }
}

namespace BusinessLayer.Services.RoleServices
{
    public interface IRoleService
    {
        Task<ResponseType> CreateRole(CreateRoleDto createRoleDto, Guid userId);
        Task<ResponseType> GetRoles(int pageNo, int pageSize, Guid userId, string? roleName);
        Task<ResponseType> DeleteRole(Guid roleId, string password, Guid userId);
        Task<ResponseType> GetAppServices();
        Task<ResponseType> UpdateRole(DataLayer.Dtos.RoleDto.UpdateRoleDto.UpdateRoleDto updateRoleDto);
        Task<ResponseType> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos);
        Task<ResponseType> ViewRolesForDDL(Guid userId);
    }
}

namespace BusinessLayer.Services.AdminServices.AdminRoleServices
{
    public interface IAdminRoleService : BusinessLayer.Services.RoleServices.IRoleService
    {
    }

    /// <summary>
    /// Admins' roles are the same work as a firm's: the same service over the same repository.
    /// </summary>
    public class AdminRoleService : BusinessLayer.Services.RoleServices.RoleService, IAdminRoleService
    {
        public AdminRoleService(DataLayer.Repository.RoleRepo.IRoleRepository roleRepo) : base(roleRepo)
        {
        }
    }
}

namespace BusinessLayer.Services.StaffServices
{
    public interface IStaffService
    {
        Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId);
        Task<ResponseType> ViewStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone);
        Task<ResponseType> DeleteStaff(Guid staffId, string password, Guid userId);
        Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto);
    }
}

namespace BusinessLayer.Services.AdminServices.AdminStaffServices
{
    public interface IAdminStaffService
    {
        Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId);
        Task<ResponseType> DeleteStaff(Guid staffId, string password, Guid userId);
        Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto);
        Task<ResponseType> ViewAllStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone);
    }

    /// <summary>
    /// StaffService's work for admins; only the system role of the new account differs.
    /// </summary>
    public class AdminStaffService : BusinessLayer.Services.StaffServices.StaffService, IAdminStaffService
    {
        private readonly DataLayer.Repository.StaffRepo.IStaffRepository _staffRepository;

        public AdminStaffService(DataLayer.Repository.StaffRepo.IStaffRepository staffRepository) : base(staffRepository)
        {
            _staffRepository = staffRepository;
        }

        async Task<ResponseType> IAdminStaffService.AddStaff(AddStaffDto addStaffDto, Guid userId)
        {
            return await _staffRepository.AddStaff(addStaffDto, userId, "adminstaff");
        }

        public async Task<ResponseType> ViewAllStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone)
        {
            return await ViewStaff(pageNo, pageSize, userId, name, email, phone);
        }
    }
}

namespace BusinessLayer.Services.SearchCaseServices
{
    public interface ISearchCaseService
    {
        Task<ResponseType> GetAllCases(Guid userId, int pageNo, int pageSize, string? clientName, DateTime? accidentdDate, string? qualificationStatus, string? verificationStatus);
    }
}

namespace BusinessLayer.Services.UserServices
{
    public interface IUserService
    {
    }
}
