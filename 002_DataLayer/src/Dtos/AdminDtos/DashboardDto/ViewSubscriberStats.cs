namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class ViewSubscriberStats
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int PoliceTemplateCount { get; set; }
        public int CoverTemplateCount { get; set; }
        public int MarketingLibraryCount { get; set; }
        public int FinalizedDocumentsCount { get; set; }
    }
}
