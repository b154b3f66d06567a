using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.StaffDto
{
    public class AddStaffDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = "";
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Phone { get; set; } = "";
        [Required]
        public Guid RoleId { get; set; }
    }
}
