namespace DataLayer.Dtos.PoliceTemplateDto
{
    public class ViewAllPoliceTemplatesDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedAt { get; set; }
    }
}
