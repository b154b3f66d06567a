using System.ComponentModel.DataAnnotations;
using GarsaLia.Configurations;

namespace DataLayer.Dtos.FileDto
{
    public class UpdateQualificationDto
    {
        [Required]
        public QualificationStatuses Status { get; set; }
        public string Message { get; set; } = "";
    }
}
