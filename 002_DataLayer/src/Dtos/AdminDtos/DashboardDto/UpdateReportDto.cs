namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class UpdateReportDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
    }
}
