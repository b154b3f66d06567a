/*
 * Admin role operations with exactly the members of IRoleService.
 */
namespace BusinessLayer.Services.AdminServices.AdminRoleServices
{
    public interface IAdminRoleService : BusinessLayer.Services.RoleServices.IRoleService
    {
    }
}
