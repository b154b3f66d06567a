namespace DataLayer.Dtos.DownloadDtos
{
    public class DownloadPoliceReportDto
    {
        public List<Guid> ReportIds { get; set; } = new();
    }
}
