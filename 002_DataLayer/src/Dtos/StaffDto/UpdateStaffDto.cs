using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.StaffDto
{
    public class UpdateStaffDto
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Phone { get; set; } = "";
        public Guid? RoleId { get; set; }
    }
}
