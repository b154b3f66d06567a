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

    public class ResendEmailDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
    }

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

    public class UpdateUserDto
    {
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string FirmName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Country { get; set; } = "";
    }
}
