namespace DataLayer.Dtos.DownloadDtos
{
    public class DownloadCoverLetterDto
    {
        public List<Guid> CaseIds { get; set; } = new();
    }
}
