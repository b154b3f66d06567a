/*
 * Holds one email address that validation requires and checks for email format, defaulting to an
 * empty string.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.UserDto
{
    public class ResetEmailDto
    {
        [Required]
        [EmailAddress]
        [DisplayName("email")]
        public string Email { get; set; } = string.Empty;
    }
}
