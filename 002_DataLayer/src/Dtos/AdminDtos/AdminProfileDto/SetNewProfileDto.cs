using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.AdminDtos.AdminProfileDto
{
    public class SetNewProfileDto
    {
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Phone { get; set; } = "";
        [Required]
        [MinLength(6)]
        public string Password { get; set; } = "";
    }
}
