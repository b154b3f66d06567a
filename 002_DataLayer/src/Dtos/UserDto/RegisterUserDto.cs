using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.UserDto
{
    public class RegisterUserDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        [MinLength(6)]
        public string Password { get; set; } = "";
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string FirmName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Country { get; set; } = "";
    }
}
