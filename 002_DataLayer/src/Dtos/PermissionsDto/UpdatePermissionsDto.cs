using System.ComponentModel.DataAnnotations;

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
