using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.AdminDtos.SubscriberDto
{
    public class UpdateSubscriberDto
    {
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string FirmName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Country { get; set; } = "";
    }
}
