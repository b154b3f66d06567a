using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.ReportDto
{
    /// <summary>
    /// The cases to leave out of a report.
    /// </summary>
    public class AvoidReportDto
    {
        [Required]
        public Guid ReportId { get; set; }
        public List<Guid> CaseIds { get; set; } = new();
    }
}
