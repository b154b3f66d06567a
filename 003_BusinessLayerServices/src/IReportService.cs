/*
 * Report uploads with a PDF check, plus cancelling and avoiding a report.
 */
using DataLayer.Dtos.ReportDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Http;

namespace BusinessLayer.Services
{
    public interface IReportService
    {
        bool IsPdfFile(IFormFile file);
        /// <summary>
        /// The upload DTO comes with a storage path and the uploading user.
        /// </summary>
        Task<ResponseType> UploadReport(UploadReportDto uploadReportDto, string reportPath, Guid userId);
        Task<ResponseType> Cancel(Guid ReportId);
        Task<ResponseType> Avoid(AvoidReportDto dto, Guid userId);
    }
}
