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
        /// The code sent by e-mail, or to the log for a phone, asked for when two-factor is on.
        /// </summary>
        public int? Otp { get; set; }
    }
}
