/*
 * Declares the contract for working with uploaded report files and the cases drawn from them:
 * listing, viewing, verifying, qualifying, converting, editing passengers and case data, and
 * finalizing. Most members return the ResponseType envelope. GetCasePathsAsync, GetCaseAsync,
 * GetCoverTemplateAsync and GetMarketingLibraryAsync instead hand back entities, and AddPassenger
 * and both FinalizeCase overloads return a bare Task.
 */
using DataLayer.Dtos.FileDto;
using DataLayer.Dtos.FileDto.FinalizeBulkDtos;
using DataLayer.Dtos.FileDto.FinalizeCaseDtos;
using DataLayer.Utils;
using GarsaLia.Configurations;
using GarsaLia.Models;
using Newtonsoft.Json.Linq;

namespace DataLayer.Repository.FileRepo
{
    public interface IFileRepo
    {
        /// <summary>
        /// pageNo and pageSize drive paging; fileName and accidentDate are nullable, so callers may
        /// omit either filter.
        /// </summary>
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
        Task<ResponseType> UpdateCaseDetails(Guid caseId, JObject caseData);
        Task<ResponseType> ViewReportForNewCaseById(Guid reportId);
        Task<ResponseType> GetCoordinatesForCoverTemplate(Guid coverTemplateId);
        Task<List<Case>> GetCasePathsAsync(Guid reportId, string qualificationType);
        Task<Case> GetCaseAsync(Guid caseId);
        Task<CoverTemplate> GetCoverTemplateAsync(Guid coverTemplateId);
        Task<MarketingLibrary> GetMarketingLibraryAsync(Guid marketingLibraryId);
        Task AddPassenger(Case finalizedCase, string pdfPath, string name, string coverPath);
        /// <summary>
        /// There are two FinalizeCase overloads: one takes bulk items together with the case and a
        /// cover URL, and the other takes only a list of per-case items.
        /// </summary>
        Task FinalizeCase(List<FinalizeBulkDto2> flist, Case finalizedCase, string coverUrl);
        Task FinalizeCase(List<FinalizeCaseDto2> finalizeCaseDtos);
    }
}
