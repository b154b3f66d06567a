/*
 * Report operations: read a police template's boxes, save a split report, discard a report, or
 * drop chosen cases. Each answers with a ResponseType.
 */
using DataLayer.Dtos.ReportDto;
using DataLayer.Utils;

namespace DataLayer.Repositories.ReportRepository
{
    public interface IReportRepository
    {
        Task<ResponseType> GetCoordinatesForTemplate(Guid policeTemplateId);
        Task<ResponseType> UploadReport(UploadReportDto uploadReportDto, Guid userId);
        Task<ResponseType> Cancel(Guid reportId);
        Task<ResponseType> Avoid(AvoidReportDto dto, Guid userId);
    }
}
