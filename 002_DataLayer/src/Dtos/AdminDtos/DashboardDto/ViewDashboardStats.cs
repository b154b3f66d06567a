namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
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
}
