using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.MarketingLibraryDto
{
    public class CreateMarketingLibraryDto
    {
        [Required]
        public IFormFile MarketingLibraryTemplate { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}
