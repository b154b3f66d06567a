/*
 * Passes role operations to the injected role repository, which builds each ResponseType; only
 * deletion adds logic of its own. DeleteRole loads the acting user by userId and compares the
 * supplied password with PasswordConfigurations.Decrypt of the stored one. Only on a match does it
 * call the repository delete; otherwise it returns a 403 response and the repository delete is
 * never called. The service keeps no state beyond the repository reference, so its calls need no
 * particular order.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Dtos.RoleDto.UpdateRoleDto;
using DataLayer.Repository.RoleRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.RoleServices
{
    public class RoleService : IRoleService
    {
        private readonly IRoleRepository _roleRepo;

        public RoleService(IRoleRepository roleRepo)
        {
            _roleRepo = roleRepo;
        }
        public async Task<ResponseType> CreateRole(CreateRoleDto createRoleDto, Guid userId)
        {
            return await _roleRepo.CreateRole(createRoleDto, userId);
        }

        /// <summary>
        /// roleName may be null; the repository applies it together with pageNo and pageSize.
        /// </summary>
        public async Task<ResponseType> GetRoles(int pageNo, int pageSize, Guid userId, string? roleName)
        {
            return await _roleRepo.GetRoles(pageNo, pageSize, userId, roleName);
        }

        public async Task<ResponseType> DeleteRole(Guid roleId, string password, Guid userId)
        {

            var user = await _roleRepo.GetUserAsync(userId);
            // This is an exact, case-sensitive string comparison, so any difference stops the
            // deletion and the role is kept.
            if (password != PasswordConfigurations.Decrypt(user.Password))
            {

                var response = new ResponseType()
                {

                    StatusCode = 403,
                    Title = "Provided password is invalid",
                };


                return response;
            }
            return await _roleRepo.DeleteRole(roleId);

        }

        public async Task<ResponseType> GetAppServices()
        {
            return await _roleRepo.GetAppServices();
        }

        public async Task<ResponseType> UpdateRole(UpdateRoleDto updateRoleDto)
        {
            return await _roleRepo.UpdateRole(updateRoleDto);
        }
        public async Task<ResponseType> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos)
        {
            return await _roleRepo.UpdatePermissions(updatePermissionsDtos);
        }
        public async Task<ResponseType> ViewRolesForDDL(Guid userId)
        {
            return await _roleRepo.ViewRolesForDDL(userId);
        }
    }
}
