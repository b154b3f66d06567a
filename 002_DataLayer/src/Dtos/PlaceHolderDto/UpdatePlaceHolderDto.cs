using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.PlaceHolderDto
{
    public class UpdatePlaceHolderDto
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}
