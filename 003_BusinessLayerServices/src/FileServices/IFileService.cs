/*
 * Case-file operations: listing files, qualifying and verifying cases, converting, passenger add,
 * update and remove, case type and details updates, and finalizing one case or a bulk set. It also
 * covers manual case creation and report views. Each returns a ResponseType.
 */
using DataLayer.Dtos.FileDto;
using DataLayer.Utils;
using GarsaLia.Configurations;
using Newtonsoft.Json.Linq;

namespace BusinessLayer.Services.FileServices
{
    public interface IFileService
    {
        Task<ResponseType> GetAllFiles(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? accidentDate);
        /// <summary>
        /// The case to change comes as caseId, apart from the DTO, and userId is the acting user.
        /// </summary>
        Task<ResponseType> UpdateQualification(Guid caseId, UpdateQualificationDto updateQualificationDto, Guid userId);
        Task<ResponseType> ViewReportById(Guid reportId, int pageNo, int pageSize);
        Task<ResponseType> VerifyCase(Guid caseId, Guid userId);
        Task<ResponseType> ConvertCase(Guid caseId);
        /// <summary>
        /// Takes the new QualificationStatuses value and a message with the case and acting user.
        /// </summary>
        Task<ResponseType> QualifyCase(Guid caseId, QualificationStatuses status, Guid userId, string message);
        Task<ResponseType> AddNewPassenger(AddNewPassengerDto addNewPassengerDto);
        Task<ResponseType> UpdatePassenger(Guid caseId, UpdatePassengerDto updatePassengerDto);
        Task<ResponseType> RemovePassenger(Guid caseId, RemovePassengerDto removePassengerDto);
        Task<ResponseType> UpdateCaseType(Guid caseId, UpdateCaseTypeDto updateCaseTypeDto);
        Task<ResponseType> ViewCaseById(Guid caseId);
        /// <summary>
        /// Bulk finalize takes a list of FinalizeBulkDto2 entries, one request for several cases.
        /// </summary>
        Task<ResponseType> FinalizeBulkCases(List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> flist);
        /// <summary>
        /// Also takes a list, of FinalizeCaseDto2.
        /// </summary>
        Task<ResponseType> FinalizeCase(List<DataLayer.Dtos.FileDto.FinalizeCaseDtos.FinalizeCaseDto2> finalizeCaseDto);
        /// <summary>
        /// Case data comes as an untyped JObject, so its shape is not fixed by this interface.
        /// </summary>
        Task<ResponseType> UpdateCaseDetails(Guid caseId, JObject caseData);
        Task<ResponseType> AddManualCase(DataLayer.Dtos.CaseDtos.AddMannualCaseDto dto);
        /// <summary>
        /// A report view separate from the paged ViewReportById, with no paging arguments.
        /// </summary>
        Task<ResponseType> ViewReportForNewCaseById(Guid reportId);
    }
}
