namespace DataLayer.Dtos.AdminDtos.DashboardDto
{
    public class FirmDto
    {
        public Guid Id { get; set; }
        public string Label { get; set; }
        public string Status { get; set; }
    }
}
