using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.AdminDtos.AdminStripeDto
{
    public class StripeSettingsDto
    {
        [Required]
        public string PublishableKey { get; set; } = "";
        [Required]
        public string SecretKey { get; set; } = "";
    }
}
