/*
 * Lets admin users list all membership packages and update several packages in one request; each
 * action delegates to the membership service and uses its StatusCode as the HTTP status.
 */
using BusinessLayer.Services.AdminServices.AdminMembershipServices;
using DataLayer.Dtos.AdminDtos.MembershipDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/membership")]
    public class AdminMembershipController : ControllerBase
    {
    
        private readonly IAdminMembeshipService _adminMembeshipService;
        public AdminMembershipController(IAdminMembeshipService adminMembeshipService)
        {
            _adminMembeshipService = adminMembeshipService;
        }
        [HttpGet]
        public async Task<object> ViewAllPackages()
        {
            var res = await _adminMembeshipService.ViewAllPackages();
            return StatusCode(res.StatusCode, res);
        }
        /// <summary>
        /// Takes a JSON array of package updates, so one PUT can change many packages; the
        /// controller passes the whole list to the service without inspecting it.
        /// </summary>
        [HttpPut]
        public async Task<object> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDto) 
        {
            var res = await _adminMembeshipService.Updatepackage(updatePackageMemeberShipDto);
            return StatusCode(res.StatusCode, res);

        }
    }
}
