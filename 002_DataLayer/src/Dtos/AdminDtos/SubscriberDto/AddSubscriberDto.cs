using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.AdminDtos.SubscriberDto
{
    public class AddSubscriberDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        [Required]
        public string FirmName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Country { get; set; } = "";
    }
}
