/*
 * Finalized documents: paged listings, single and bulk downloads, and Excel export of a report's
 * data. Each method passes its arguments unchanged to the finalized-documents repository and
 * returns the ResponseType it gives.
 */
using DataLayer.Repository.FinalizedDocumentsRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.FinalizedDocumentsServices
{
    public class FinalizedDocumentsService : IFinalizedDocumentsService
    {
        private readonly IFinalizedDocumentsRepository _finalizedDocumentsRepository;

        public FinalizedDocumentsService(IFinalizedDocumentsRepository finalizedDocumentsRepository)
        {
            _finalizedDocumentsRepository = finalizedDocumentsRepository;
        }

        /// <summary>
        /// Paging plus optional file name, finalized date and template name filters, scoped by
        /// userId.
        /// </summary>
        public async Task<ResponseType> GetAllFinalizedDocuments(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? finalizedDate, string? templateName)
        {
            return await _finalizedDocumentsRepository.GetAllFinalizedDocuments(userId, pageNo, pageSize, fileName, finalizedDate, templateName);
        }

        /// <summary>
        /// type may be null, and the repository gets it as given.
        /// </summary>
        public async Task<ResponseType> DownloadSingleFile(Guid caseId, string? type)
        {
            return await _finalizedDocumentsRepository.DownloadSingleFile(caseId, type);
        }

        /// <summary>
        /// Bulk download goes by report id, so it covers that report's documents in the requested
        /// type.
        /// </summary>
        public async Task<ResponseType> DownloadBulkDocuments(Guid reportId, string type)
        {
            return await _finalizedDocumentsRepository.DownloadBulkDocuments(reportId, type);
        }

        /// <summary>
        /// The individual listing filters by file name only, with no date or template filter.
        /// </summary>
        public async Task<ResponseType> GetAllFinalizedIndividualDocuments(Guid userId, int pageNo, int pageSize, string? fileName)
        {
            return await _finalizedDocumentsRepository.GetAllFinalizedIndividualDocuments(userId, pageNo, pageSize, fileName);
        }

        /// <summary>
        /// Export is by report id and takes no user.
        /// </summary>
        public async Task<ResponseType> ExportExcelData(Guid reportId)
        {
            return await _finalizedDocumentsRepository.ExportExcelData(reportId);
        }
    }
}
