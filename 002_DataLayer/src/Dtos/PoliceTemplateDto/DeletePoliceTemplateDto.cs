namespace DataLayer.Dtos.PoliceTemplateDto
{
    public class DeletePoliceTemplateDto
    {
        public string FilePath { get; set; }
        public string LogoPath { get; set; }
    }
}
