using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.PlaceHolderDto
{
    public class CreatePlaceHolderDto
    {
        [Required]
        public string Name { get; set; } = "";
    }
}
