/*
 * Lets admin and adminstaff callers save and read Stripe settings through one route. POST hands
 * the posted settings DTO to the admin Stripe service to create or update them, and GET asks the
 * service for them. Both actions return the service result with its own status code.
 */
using BusinessLayer.Services.AdminServices.AdminStripeServices;
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers.AdminControllers
{
    [Authorize(Roles = "admin,adminstaff")]
    [ApiController]
    [Route("api/admin/stripe")]
    public class AdminStripeController : ControllerBase
    {
        #region Constructor
        private readonly IAdminStripeService _adminStripeService;
        public AdminStripeController(IAdminStripeService adminStripeService)
        {
            _adminStripeService = adminStripeService;
        }
        #endregion
        #region Create or Update stripe settings
        /// <summary>
        /// The same service call covers both the first save and later changes. The controller does
        /// not tell the two cases apart.
        /// </summary>
        [HttpPost]
        public async Task<dynamic> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto)
        {
            var result = await _adminStripeService.CreateOrUpdateSettings(stripeSettingsDto);
            return StatusCode(result.StatusCode, result);
        }
        #endregion
        #region Get Stripe Settings
        [HttpGet]
        public async Task<dynamic> GetSettings()
        {
            var result = await _adminStripeService.GetSettings();
            return StatusCode(result.StatusCode, result);
        }
        #endregion

    }
}
