using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.RoleDto
{
    public class CreateRoleDto
    {
        [Required]
        public string Name { get; set; } = "";
        public List<Guid> AppServiceIds { get; set; } = new();
    }
}
