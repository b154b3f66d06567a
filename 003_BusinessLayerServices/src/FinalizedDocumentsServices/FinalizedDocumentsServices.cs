using DataLayer.Dtos.DownloadDtos;
using DataLayer.Repository.AdminRepo.AdminDashboardRepo;
using DataLayer.Repository.AuthRepo;
using DataLayer.Repository.FinalizedDocumentsRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.FinalizedDocumentsServices
{
    public interface IFinalizedDocumentsService
    {
        Task<ResponseType> GetAllFinalizedDocuments(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? finalizedDate, string? templateName);
        Task<ResponseType> DownlaodSingleFile(Guid caseId, string? type);
        Task<ResponseType> DownloadBulkDocuments(Guid reportId, string type);
        Task<ResponseType> GetAllFinalizedIndividualDocuments(Guid userId, int pageNo, int pageSize, string? fileName);
        Task<ResponseType> ExportExcellData(Guid reportId);
    }

    public class FinalizedDocumentsService : IFinalizedDocumentsService
    {
        private readonly IFinalizedDocumentsRepository _finalizedDocumentsRepository;

        public FinalizedDocumentsService(IFinalizedDocumentsRepository finalizedDocumentsRepository)
        {
            _finalizedDocumentsRepository = finalizedDocumentsRepository;
        }

        public async Task<ResponseType> GetAllFinalizedDocuments(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? finalizedDate, string? templateName)
        {
            return await _finalizedDocumentsRepository.GetAllFinalizedDocuments(userId, pageNo, pageSize, fileName, finalizedDate, templateName);
        }

        public async Task<ResponseType> DownlaodSingleFile(Guid caseId, string? type)
        {
            return await _finalizedDocumentsRepository.DownlaodSingleFile(caseId, type);
        }

        public async Task<ResponseType> DownloadBulkDocuments(Guid reportId, string type)
        {
            return await _finalizedDocumentsRepository.DownloadBulkDocuments(reportId, type);
        }

        public async Task<ResponseType> GetAllFinalizedIndividualDocuments(Guid userId, int pageNo, int pageSize, string? fileName)
        {
            return await _finalizedDocumentsRepository.GetAllFinalizedIndividualDocuments(userId, pageNo, pageSize, fileName);
        }

        public async Task<ResponseType> ExportExcellData(Guid reportId)
        {
            return await _finalizedDocumentsRepository.ExportExcellData(reportId);
        }
    }
}

namespace BusinessLayer.Services.DownloadServices
{
    public interface IDownloadService
    {
        Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto);
        Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto);
    }

    public class DownloadService : IDownloadService
    {
        private readonly IFinalizedDocumentsRepository _finalizedDocumentsRepository;

        public DownloadService(IFinalizedDocumentsRepository finalizedDocumentsRepository)
        {
            _finalizedDocumentsRepository = finalizedDocumentsRepository;
        }

        public async Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto)
        {
            return await _finalizedDocumentsRepository.DownloadPoliceReport(downloadPoliceReportDto);
        }

        public async Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto)
        {
            return await _finalizedDocumentsRepository.DownloadCoverLetter(downloadCoverLetterDto);
        }
    }
}

namespace BusinessLayer.Services.DashboardServices
{
    public interface IDashboardService
    {
        Task<ResponseType> DashboardStats(string? type, DateTime? from, DateTime? to, Guid userId);
    }

    /// <summary>
    /// The caller's own file counts, with the admin dashboard's counting.
    /// </summary>
    public class DashboardService : IDashboardService
    {
        private readonly IAdminDashboardRepository _adminDashboardRepository;
        private readonly IAuthRepository _authRepository;

        public DashboardService(IAdminDashboardRepository adminDashboardRepository, IAuthRepository authRepository)
        {
            _adminDashboardRepository = adminDashboardRepository;
            _authRepository = authRepository;
        }

        public async Task<ResponseType> DashboardStats(string? type, DateTime? from, DateTime? to, Guid userId)
        {
            var user = await _authRepository.GetUserAsync(userId);
            var counts = _adminDashboardRepository.GetFilesCountStats(type, from, to, user.ParentId ?? user.Id);
            return new ResponseType { StatusCode = 200, Title = "Data found.", Data = counts };
        }
    }
}
