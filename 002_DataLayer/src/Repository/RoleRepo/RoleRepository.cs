/*
 * Stores and reads roles and their permissions through the EF Core context, each role holding one
 * Permission row per allowed app service. Creating, paging and the dropdown list first resolve the
 * caller to the owning account through Ownership.OwnerId; deleting, renaming and permission
 * updates go straight by id. Answers are built with Paging.Result, and the role list is paged by
 * Paging.PageAsync, which answers 404 when the requested page is empty.
 */
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Utils;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.RoleRepo
{
    /// <summary>
    /// Roles belong to the account (ParentId ?? Id), so staff see their parent's roles.
    /// </summary>
    public class RoleRepository : IRoleRepository
    {
        private readonly PrmsDbContext _context;

        public RoleRepository(PrmsDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Builds the role together with its permissions and saves both in one SaveChangesAsync;
        /// any exception becomes a 500 carrying the exception message.
        /// </summary>
        public async Task<ResponseType> CreateRole(CreateRoleDto createRoleDto, Guid userId)
        {
            try
            {
                var role = new Role
                {
                    Name = createRoleDto.Name,
                    UserId = await Ownership.OwnerId(_context, userId),
                    Permissions = createRoleDto.AppServiceIds.Distinct().Select(x => new Permission { AppServiceId = x }).ToList()
                };
                _context.Roles.Add(role);
                await _context.SaveChangesAsync();
                return Paging.Result(200, "Role created successfully.", new { role.Id, role.Name });
            }
            catch (Exception ex)
            {
                return Paging.Result(500, ex.Message);
            }
        }

        public async Task<ResponseType> GetRoles(int pageNo, int pageSize, Guid userId, string? roleName)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.Roles.Where(x => x.UserId == ownerId);
            if (!string.IsNullOrEmpty(roleName))
            {
                // Lower-casing both sides makes "adm" match "Admin"; a null or empty roleName
                // skips this filter.
                query = query.Where(x => x.Name.ToLower().Contains(roleName.ToLower()));
            }
            // Roles go newest first, each with its permissions' service ids and names, and the
            // page's items are returned under the "roles" key.
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.CreatedAt).Select(x => new
                {
                    x.Id,
                    x.Name,
                    x.CreatedAt,
                    Permissions = x.Permissions.Select(p => new { p.AppServiceId, p.AppService.Name }).ToList()
                }),
                pageNo, pageSize, "roles", "Roles fetched successfully.");
        }

        public async Task<ResponseType> DeleteRole(Guid roleId)
        {
            // Permissions are loaded with the role so the context tracks them along with the role
            // it removes.
            var role = await _context.Roles.Include(x => x.Permissions).FirstOrDefaultAsync(x => x.Id == roleId);
            if (role == null)
            {
                return Paging.Result(404, "Role not found.");
            }
            _context.Roles.Remove(role);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Role deleted successfully.");
        }

        public async Task<ResponseType> GetAppServices()
        {
            // Returns every app service sorted by name, unpaged; an empty table still answers 200
            // with an empty list.
            return Paging.Result(200, "App services fetched successfully.", await _context.AppServices.OrderBy(x => x.Name).ToListAsync());
        }

        public async Task<ResponseType> UpdateRole(DataLayer.Dtos.RoleDto.UpdateRoleDto.UpdateRoleDto updateRoleDto)
        {
            var role = await _context.Roles.FindAsync(updateRoleDto.Id);
            if (role == null)
            {
                return Paging.Result(404, "Role not found.");
            }
            // Only the name changes here; permissions are changed through UpdatePermissions.
            role.Name = updateRoleDto.Name;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Role updated successfully.", new { role.Id, role.Name });
        }

        /// <summary>
        /// Reconciles each (role, service) pair: adds a Permission when allowed and missing,
        /// removes it when denied and present, and leaves it alone otherwise, so sending the same
        /// list again changes nothing.
        /// </summary>
        public async Task<ResponseType> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos)
        {
            foreach (var dto in updatePermissionsDtos)
            {
                var permission = await _context.Permissions.FirstOrDefaultAsync(x => x.RoleId == dto.RoleId && x.AppServiceId == dto.AppServiceId);
                if (dto.IsAllowed && permission == null)
                {
                    _context.Permissions.Add(new Permission { RoleId = dto.RoleId, AppServiceId = dto.AppServiceId });
                }
                if (!dto.IsAllowed && permission != null)
                {
                    _context.Permissions.Remove(permission);
                }
            }
            // All changes are saved together after the loop; an empty list saves nothing and still
            // answers 200.
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Permissions updated successfully.");
        }

        public async Task<ResponseType> ViewRolesForDDL(Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Unpaged id and name pairs in alphabetical order for a dropdown; an owner with no
            // roles gets 200 with an empty list.
            var roles = await _context.Roles.Where(x => x.UserId == ownerId).OrderBy(x => x.Name).Select(x => new { x.Id, x.Name }).ToListAsync();
            return Paging.Result(200, "Roles fetched successfully.", roles);
        }

        public async Task<User> GetUserAsync(Guid userId)
        {
            // FindAsync gives null for an unknown id.
            return await _context.Users.FindAsync(userId);
        }
    }
}
