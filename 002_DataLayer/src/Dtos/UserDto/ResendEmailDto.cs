using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.UserDto
{
    public class ResendEmailDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
    }
}
