/*
 * Downloads of finalized police reports and cover letters, each request DTO passed whole to the
 * finalized-documents repository, whose ResponseType is returned unchanged.
 */
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Repository.FinalizedDocumentsRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.DownloadServices
{
    public class DownloadService : IDownloadService
    {
        private readonly IFinalizedDocumentsRepository _finalizedDocumentsRepository;

        public DownloadService(IFinalizedDocumentsRepository finalizedDocumentsRepository)
        {
            _finalizedDocumentsRepository = finalizedDocumentsRepository;
        }

        /// <summary>
        /// The file content or its location comes back in the repository's ResponseType.
        /// </summary>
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
