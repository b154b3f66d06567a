/*
 * Contract implemented by FinalizedDocumentsRepository for listing finalized cases and passenger
 * documents, exporting a report's case data as CSV, and returning download links; every member
 * answers with the ResponseType envelope.
 */
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Utils;

namespace DataLayer.Repository.FinalizedDocumentsRepo
{
    public interface IFinalizedDocumentsRepository
    {
        Task<ResponseType> GetAllFinalizedDocuments(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? finalizedDate, string? templateName);
        Task<ResponseType> DownloadSingleFile(Guid caseId, string? type);
        /// <summary>
        /// Unlike in DownloadSingleFile, type is not nullable here.
        /// </summary>
        Task<ResponseType> DownloadBulkDocuments(Guid reportId, string type);
        Task<ResponseType> GetAllFinalizedIndividualDocuments(Guid userId, int pageNo, int pageSize, string? fileName);
        Task<ResponseType> ExportExcelData(Guid reportId);
        Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto);
        Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto);
    }
}
