using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.FileDto
{
    public class UpdateCaseTypeDto
    {
        [Required]
        public Guid CaseTypeId { get; set; }
    }
}
