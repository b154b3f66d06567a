/*
 * Declares role management for a user: creating roles, a paged list with an optional name filter,
 * updating, deleting with a password, and editing permissions. It also lists the app services and
 * the roles for a drop-down.
 */
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.RoleServices
{
    public interface IRoleService
    {
        Task<ResponseType> CreateRole(CreateRoleDto createRoleDto, Guid userId);
        Task<ResponseType> GetRoles(int pageNo, int pageSize, Guid userId, string? roleName);
        Task<ResponseType> DeleteRole(Guid roleId, string password, Guid userId);
        Task<ResponseType> GetAppServices();
        Task<ResponseType> UpdateRole(DataLayer.Dtos.RoleDto.UpdateRoleDto.UpdateRoleDto updateRoleDto);
        Task<ResponseType> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos);
        Task<ResponseType> ViewRolesForDDL(Guid userId);
    }
}
