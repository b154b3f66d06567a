using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.UserDto
{
    public class LoginUserDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        public string Password { get; set; } = "";
        /// <summary>
        /// The mailed code, asked for when two-factor by e-mail is on.
        /// </summary>
        public int? Otp { get; set; }
    }
}
