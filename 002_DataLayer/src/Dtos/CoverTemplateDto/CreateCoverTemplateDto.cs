using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.CoverTemplateDto
{
    public class CreateCoverTemplateDto
    {
        [Required]
        public IFormFile CoverTemplate { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}
