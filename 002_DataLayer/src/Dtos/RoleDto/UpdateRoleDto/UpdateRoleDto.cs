using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.RoleDto.UpdateRoleDto
{
    public class UpdateRoleDto
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}
