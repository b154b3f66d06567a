namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class ViewCountryStats
    {
        public string Country { get; set; }
        public int UserCount { get; set; }
    }
}
