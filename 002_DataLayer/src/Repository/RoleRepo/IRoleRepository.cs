/*
 * Declares role data operations: creating, paging, renaming and deleting roles, listing app
 * services, setting permissions in bulk, and a name-only list for dropdowns, all answered as
 * ResponseType except the user lookup.
 */
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Utils;
using GarsaLia.Models;

namespace DataLayer.Repository.RoleRepo
{
    public interface IRoleRepository
    {
        Task<ResponseType> CreateRole(CreateRoleDto createRoleDto, Guid userId);
        Task<ResponseType> GetRoles(int pageNo, int pageSize, Guid userId, string? roleName);
        Task<ResponseType> DeleteRole(Guid roleId);
        Task<ResponseType> GetAppServices();
        Task<ResponseType> UpdateRole(DataLayer.Dtos.RoleDto.UpdateRoleDto.UpdateRoleDto updateRoleDto);
        Task<ResponseType> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos);
        Task<ResponseType> ViewRolesForDDL(Guid userId);
        Task<User> GetUserAsync(Guid userId);
    }
}
