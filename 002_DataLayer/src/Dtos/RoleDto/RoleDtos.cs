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

namespace DataLayer.Dtos.PermissionsDto
{
    /// <summary>
    /// Grants (IsAllowed) or takes away one app service from a role.
    /// </summary>
    public class UpdatePermissionsDto
    {
        [Required]
        public Guid RoleId { get; set; }
        [Required]
        public Guid AppServiceId { get; set; }
        public bool IsAllowed { get; set; }
    }
}
