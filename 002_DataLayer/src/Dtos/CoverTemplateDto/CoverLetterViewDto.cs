using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.CoverTemplateDto
{
    public class CoverLetterViewDto
    {
        [Required]
        public Guid CoverTemplateId { get; set; }
        [Required]
        public Guid CaseId { get; set; }
    }
}
