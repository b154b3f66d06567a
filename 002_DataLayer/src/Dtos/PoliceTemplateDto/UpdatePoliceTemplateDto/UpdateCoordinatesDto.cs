using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto
{
    public class UpdateCoordinatesDto
    {
        public Guid Id { get; set; }
        [Required]
        public Guid PlaceHolderId { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }
        public double BoxWidth { get; set; }
        public double BoxHeight { get; set; }
        public int PageNo { get; set; }
    }
}
