using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.PoliceTemplateDto
{
    public class CreatePoliceTemplateDto
    {
        [Required]
        public IFormFile PoliceTemplate { get; set; }
        [Required]
        public string Name { get; set; } = "";
        /// <summary>
        /// The storage key, set by the service once the file is stored.
        /// </summary>
        public string? FilePath { get; set; }
    }

    public class ViewAllPoliceTemplatesDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedAt { get; set; }
    }

    public class DeletePoliceTemplateDto
    {
        public string FilePath { get; set; }
        public string LogoPath { get; set; }
    }
}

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

    public class ViewPlaceHoldersForTemplateDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ViewCoordinatesForPoliceTemplateDto? Coordinates { get; set; }
    }

    public class ViewCoordinatesForPoliceTemplateDto
    {
        public Guid Id { get; set; }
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

namespace DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto
{
    public class UpdatePoliceTemplateDto
    {
        public Guid PoliceTemplateId { get; set; }
        public List<UpdateCoordinatesDto> updateCoordinatesDtos { get; set; } = new();
    }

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
