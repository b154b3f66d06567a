/*
 * Handles admin role management: creating, listing, updating and deleting roles, editing
 * permissions, and listing both the defined app services and a drop-down set of roles. The actions
 * for create, list, delete and the drop-down pass the caller's id from the NameIdentifier claim to
 * the role service. The update, permission and app-service actions pass only request data. Every
 * action relays the service result and uses its StatusCode as the HTTP status.
 */
using AutoMapper;
using BusinessLayer.Services.AdminServices.AdminRoleServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/role")]
    public class AdminRoleController : ControllerBase
    {
        private readonly IAdminRoleService _adminRoleService;
        private readonly IMapper _mapper;
        public AdminRoleController(IAdminRoleService adminRoleService, IMapper mapper)
        {
            _adminRoleService = adminRoleService;
            _mapper = mapper;
        }

        [HttpPost]
        public async Task<object> CreateRole(DataLayer.Dtos.RoleDto.CreateRoleDto createRoleDto)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminRoleService.CreateRole(createRoleDto, userId);
            return StatusCode(res.StatusCode, res);

        }

        [HttpGet("get-app-services")] // This will give me all the App Services that are defined.
        public async Task<object> GetAppServices()
        {
            var res = await _adminRoleService.GetAppServices();
            return StatusCode(res.StatusCode, res);
        }

        /// <summary>
        /// By default this returns the first page of five roles (pageNo 0, pageSize 5); roleName is
        /// an optional filter, the caller's id is passed alongside, and nothing is range-checked
        /// here.
        /// </summary>
        [HttpGet]
        public async Task<object> GetRoles(int pageNo = 0, int pageSize = 5, string? roleName = null)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminRoleService.GetRoles(pageNo, pageSize, userId, roleName);
            return StatusCode(res.StatusCode, res);

        }

        /// <summary>
        /// roleId is read from the query string, while password must be sent as the request body in
        /// the form of a JSON string literal, for example "secret" including the quotes; a missing
        /// body fails the [Required] check with a 400.
        /// </summary>
        [HttpDelete]
        public async Task<object> DeleteRole([Required] Guid roleId,[FromBody, Required] string password)
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminRoleService.DeleteRole(roleId, password, userId);
            return StatusCode(res.StatusCode, res);
        }

        /// <summary>
        /// Accepts a JSON array, so several permission entries are updated in one request.
        /// </summary>
        [HttpPut("update-permissions")]
        public async Task<object> UpdatePermissions(List<DataLayer.Dtos.PermissionsDto.UpdatePermissionsDto> updatePermissionsDtos)
        {
            var res = await _adminRoleService.UpdatePermissions(updatePermissionsDtos);
            return StatusCode(res.StatusCode, res);
        }

        [HttpPut]
        public async Task<object> UpdateRole(DataLayer.Dtos.RoleDto.UpdateRoleDto.UpdateRoleDto updateRoleDto)
        {
            var res = await _adminRoleService.UpdateRole(updateRoleDto);
            return StatusCode(res.StatusCode, res);
        }

        [HttpGet("get-roles-for-ddl")]
        public async Task<object> ViewRolesForDDL()
        {
            var identity = HttpContext.User.Identity as ClaimsIdentity;
            var userId = GetUserIdFromClaimsIdentity(identity);
            var res = await _adminRoleService.ViewRolesForDDL(userId);
            return StatusCode(res.StatusCode, res);
        }

        /// <summary>
        /// Returns Guid.Empty instead of throwing when the NameIdentifier claim is absent or cannot
        /// be parsed; identity itself must be non-null.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userClaim != null && Guid.TryParse(userClaim.Value, out var userId))
            {
                return userId;
            }

            // Handle case where user ID claim is not found or cannot be parsed
            return Guid.Empty;
        }
    }
}
