using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.UserDto
{
    public class ResetPasswordDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        public int Otp { get; set; }
        [Required]
        [MinLength(6)]
        public string NewPassword { get; set; } = "";
    }
}
