namespace DataLayer.Dtos.PoliceTemplateDto.ViewPoliceTemplateDto
{
    public class ViewPoliceTemplateDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public List<ViewPlaceHoldersForTemplateDto> PlaceHolders { get; set; }
    }
}
