/*
 * Manages roles and their permissions under api/role for users in the organization or staff role.
 * CreateRole, GetRoles, DeleteRole and ViewRolesForDDL pass the caller's id, read from the
 * NameIdentifier claim, to the role service. UpdatePermissions, UpdateRole and GetAppServices pass
 * only the request data. Each action returns the service's ResponseType, and its StatusCode
 * becomes the HTTP status.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BusinessLayer.Services.RoleServices;
using DataLayer.Dtos.PermissionsDto;
using DataLayer.Dtos.RoleDto;
using DataLayer.Dtos.RoleDto.UpdateRoleDto;
using DataLayer.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/role")]
    public class RoleController : ControllerBase
    {
        private readonly IRoleService _roleService;
        private readonly IMapper _mapper;

        public RoleController(IRoleService roleService, IMapper mapper)
        {
            _roleService = roleService;
            _mapper = mapper;
        }

        [HttpPost]
        public async Task<dynamic> CreateRole(CreateRoleDto createRoleDto)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            // The creating user's id goes along with the DTO. A missing or malformed claim arrives
            // at the service as Guid.Empty.
            Guid userId = GetUserIdFromClaimsIdentity(identity);

            ResponseType response = await _roleService.CreateRole(createRoleDto, userId);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// When omitted, pageNo and pageSize default to 0 and 5. They go to the service with the
        /// caller id and an optional roleName filter, and no bounds are checked here.
        /// </summary>
        [HttpGet]
        public async Task<dynamic> GetRoles(int pageNo = 0, int pageSize = 5, string? roleName = null)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            ResponseType response = await _roleService.GetRoles(pageNo, pageSize, userId, roleName);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// roleId is bound from the route and password from the query string. Because of
        /// [ApiController], a missing password fails the [Required] validation and returns 400
        /// before this body runs.
        /// </summary>
        [HttpDelete("{roleId}")]
        public async Task<dynamic> DeleteRole([FromRoute] Guid roleId, [Required] string password)
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            ResponseType response = await _roleService.DeleteRole(roleId, password, userId);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// The whole list goes to the service in one call, and an empty list is passed on as is.
        /// </summary>
        [HttpPut("update-permissions")]
        public async Task<dynamic> UpdatePermissions(List<UpdatePermissionsDto> updatePermissionsDtos)
        {
            ResponseType response = await _roleService.UpdatePermissions(updatePermissionsDtos);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPut]
        public async Task<dynamic> UpdateRole(UpdateRoleDto updateRoleDto)
        {
            ResponseType response = await _roleService.UpdateRole(updateRoleDto);
            return StatusCode(response.StatusCode, response);
        }

        [HttpGet("get-app-services")]
        public async Task<dynamic> GetAppServices()
        {
            ResponseType response = await _roleService.GetAppServices();
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// Only the caller id is sent, so any filtering of the returned roles happens in the
        /// service.
        /// </summary>
        [HttpGet("get-roles-for-ddl")]
        public async Task<dynamic> ViewRolesForDDL()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid userId = GetUserIdFromClaimsIdentity(identity);
            ResponseType response = await _roleService.ViewRolesForDDL(userId);
            return StatusCode(response.StatusCode, response);
        }

        /// <summary>
        /// Takes the first NameIdentifier claim and parses it as a GUID, returning Guid.Empty if
        /// the claim is absent or malformed.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userIdClaim =
                identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out Guid userId))
            {
                return userId;
            }

            return Guid.Empty;
        }
    }
}
