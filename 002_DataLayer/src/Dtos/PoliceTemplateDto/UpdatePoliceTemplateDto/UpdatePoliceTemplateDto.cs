namespace DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto
{
    public class UpdatePoliceTemplateDto
    {
        public Guid PoliceTemplateId { get; set; }
        public List<UpdateCoordinatesDto> updateCoordinatesDtos { get; set; } = new();
    }
}
