namespace DataLayer.Dtos.PoliceTemplateDto.ViewPoliceTemplateDto
{
    public class ViewPlaceHoldersForTemplateDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ViewCoordinatesForPoliceTemplateDto? Coordinates { get; set; }
    }
}
