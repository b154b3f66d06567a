/*
 * Exposes billing endpoints under api/billing for the organization and staff roles: listing
 * packages, choosing a plan, paging through billing history and reading the active billing.
 * Package listing and plan choice pass the caller's id from the NameIdentifier claim to the
 * billing service. History and active billing call the service without an id. Every action returns
 * the service result with its own StatusCode as the HTTP status.
 */
using BusinessLayer.Services.BillingServices;
using DataLayer.Dtos.BillingDtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Stripe;
using System.Security.Claims;
using Microsoft.Extensions.Logging;

namespace GarsaLia.Controllers
{
    [Authorize(Roles = "organization,staff")]
    [ApiController]
    [Route("api/billing")]
    public class BillingController : ControllerBase
    {
        private readonly IBillingService _billingService;

        public BillingController(IBillingService billingService)
        {
            _billingService = billingService;
        }

        [HttpGet]
        public async Task<object> ViewAllPackages()
        {
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _billingService.ViewAllPackages(UserId);
            return StatusCode(result.StatusCode, result);
        }

        [HttpPost("choose-plan")]
        public async Task<object> ChoosePlan(SubscribePlanDto subscribePlanDto, CancellationToken token)
        {
            ClaimsIdentity? identity = HttpContext.User.Identity as ClaimsIdentity;
            Guid UserId = GetUserIdFromClaimsIdentity(identity!);
            var result = await _billingService.ChoosePlan(subscribePlanDto, UserId, token);
            return StatusCode(result.StatusCode, result);
        }
        [HttpGet("histories")]
        public async Task<object> BillingHistory(int pageNo = 0, int pageSize = 5)
        {
            var result = await _billingService.BillingHistory(pageNo, pageSize);
            return StatusCode(result.StatusCode, result);
        }
        [HttpGet("active")]
        public async Task<object> ActiveBilling()
        {
            var result = await _billingService.ActiveBilling();
            return StatusCode(result.StatusCode, result);
        }

        /// <summary>
        /// Same claim lookup as in AuthController: Guid.Empty when the claim is missing or not a
        /// GUID.
        /// </summary>
        private Guid GetUserIdFromClaimsIdentity(ClaimsIdentity identity)
        {
            var userIdClaim = identity.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim != null && Guid.TryParse(userIdClaim.Value, out var userId))
            {
                return userId;
            }
            return Guid.Empty;
        }
    }
}
