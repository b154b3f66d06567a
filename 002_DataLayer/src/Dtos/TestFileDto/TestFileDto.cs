using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.TestFileDto
{
    public class TestFileDto
    {
        [Required]
        public string FileName { get; set; } = "";
        [Required]
        public IFormFile File { get; set; }
    }
}
