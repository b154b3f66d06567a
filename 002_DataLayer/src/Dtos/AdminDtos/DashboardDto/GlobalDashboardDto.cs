namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class GlobalDashboardDto
    {
        public int UploadedFiles { get; set; }
        public int TotalPages { get; set; }
        public int ExtractedAutomatically { get; set; }
        public int ExtractedManually { get; set; }
        public int UploadedCasesCount { get; set; }
        public int VerifiedCases { get; set; }
        public int UnVerifiedCases { get; set; }
        public int Qualified { get; set; }
        public int UnQualified { get; set; }
        public int StandBy { get; set; }
        public int FinalizedDocumentCount { get; set; }
        public int Converted { get; set; }
        public int PoliceReportsCount { get; set; }
        public int CoverTemplateCount { get; set; }
        public int MarketingLibraryCount { get; set; }
    }
}
