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
}
