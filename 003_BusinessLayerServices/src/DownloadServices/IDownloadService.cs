/*
 * Downloads of police reports and cover letters from request DTOs.
 */
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Utils;

namespace BusinessLayer.Services.DownloadServices
{
    public interface IDownloadService
    {
        Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto);
        Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto);
    }
}
