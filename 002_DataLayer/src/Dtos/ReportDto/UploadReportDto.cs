using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.ReportDto
{
    public class UploadReportDto
    {
        [Required]
        public Guid PoliceTemplateId { get; set; }
        [Required]
        public IFormFile Report { get; set; }
        public string? FilePath { get; set; }
        public string? ReportName { get; set; }
        public List<UploadCaseDto>? uploadCaseDtos { get; set; }
        public int TotalCases { get; set; }
        public int TotalPages { get; set; }
        public DateTime ReportDate { get; set; }

        public class UploadCaseDto
        {
            public string Pages { get; set; }
            public string CaseName { get; set; }
            public string FilePath { get; set; }
            public string CaseNo { get; set; }
            public string ClientName { get; set; }
            public Dictionary<string, string> extracteddata { get; set; } = new();
        }
    }
}
