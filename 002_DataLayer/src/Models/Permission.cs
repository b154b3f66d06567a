/*
 * Links a role to one app service its holders may reach.
 */
namespace GarsaLia.Models
{
    public class Permission
    {
        public Guid Id { get; set; }
        public Guid RoleId { get; set; }
        public Guid AppServiceId { get; set; }
        public AppService AppService { get; set; }
    }
}
