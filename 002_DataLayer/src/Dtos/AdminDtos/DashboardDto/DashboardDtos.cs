namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class ViewRevenueStats
    {
        public int Year { get; set; }
        public string Month { get; set; }
        public decimal ActualRevenue { get; set; }
        public decimal ExpectedRevenue { get; set; }
    }

    public class ViewCountryStats
    {
        public string Country { get; set; }
        public int UserCount { get; set; }
    }

    public class ViewSubscriberStats
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int PoliceTemplateCount { get; set; }
        public int CoverTemplateCount { get; set; }
        public int MarketingLibraryCount { get; set; }
        public int FinalizedDocumentsCount { get; set; }
    }

    public class ViewDashboardStats
    {
        public int ActiveSubscribers { get; set; }
        public int BlockedSubscribers { get; set; }
        public int ExpiredSubscribers { get; set; }
        public int RenewedSubscribers { get; set; }
        public List<ViewSubscriberStats> subscriberStats { get; set; }
        public List<ViewCountryStats> countryStats { get; set; }
        public List<ViewRevenueStats> revenueStats { get; set; }
        public List<FirmDto> Organizations { get; set; }
        public GlobalDashboardDto DashboardDataCounts { get; set; }
    }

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

    public class FirmDto
    {
        public Guid Id { get; set; }
        public string Label { get; set; }
        public string Status { get; set; }
    }

    public class UpdateReportDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }
}
