/*
 * One uploaded police report, built with a police template and split into cases. TotalCases starts
 * from the upload and drops as cases are avoided; TotalPages stays as uploaded.
 */
namespace GarsaLia.Models
{
    public class Report
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string FilePath { get; set; } = "";
        public DateTime ReportDate { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public Guid PoliceTemplateId { get; set; }
        public PoliceTemplate PoliceTemplate { get; set; }
        public bool IsDownloadable { get; set; }
        public int TotalCases { get; set; }
        public int TotalPages { get; set; }
        public int ExtractedManually { get; set; }
        public ICollection<Case> Cases { get; set; } = new List<Case>();
    }
}
