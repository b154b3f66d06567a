using GarsaLia.Configurations;

namespace DataLayer.Dtos.SearchCaseDto
{
    public class ViewAllSearchCasesDto
    {
        public Guid ReportId { get; set; }
        public Guid CaseId { get; set; }
        public string FileName { get; set; }
        public string ClientName { get; set; }
        public string CaseNo { get; set; }
        public string Pages { get; set; }
        public DateTime AccidentDate { get; set; }
        public CaseVerificationStatuses? Verification { get; set; }
        public QualificationStatuses? Qualification { get; set; }
        public bool IsConverted { get; set; }
    }
}
