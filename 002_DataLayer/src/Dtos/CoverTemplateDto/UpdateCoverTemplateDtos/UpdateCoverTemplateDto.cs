namespace DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos
{
    public class UpdateCoverTemplateDto
    {
        public Guid CoverTemplateId { get; set; }
        public List<DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdateCoordinatesDto> updateCoordinatesDtos { get; set; } = new();
    }
}
