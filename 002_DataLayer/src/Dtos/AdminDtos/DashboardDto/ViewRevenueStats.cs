namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class ViewRevenueStats
    {
        public int Year { get; set; }
        public string Month { get; set; }
        public decimal ActualRevenue { get; set; }
        public decimal ExpectedRevenue { get; set; }
    }
}
