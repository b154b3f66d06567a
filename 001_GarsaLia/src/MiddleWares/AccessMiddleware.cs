/*
 * Restricts which paths adminstaff and staff users may reach on endpoints whose metadata carries
 * ApplyAccessMiddlewareAttribute. For such a request with an Authorization header, it
 * authenticates the token and loads the user with its userRole and its Role's permissions and app
 * services. For those two roles, the request continues only if the path contains a segment built
 * from a permitted app service name; otherwise it answers 403.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using GarsaLia.Models.PrmsPrmsDbContext;
using DataLayer.Models;

namespace GarsaLia.MiddleWares
{
    public class AccessMiddleware{
        private readonly RequestDelegate _next;

        public AccessMiddleware(RequestDelegate next)
        {
            _next = next;
        }
        /// <summary>
        /// PrmsDbContext is an InvokeAsync parameter, so it is resolved per request rather than
        /// held by the single long-lived middleware instance.
        /// </summary>
        public async Task InvokeAsync(HttpContext context, PrmsDbContext _context)
        {
            var endpoint = context.GetEndpoint();

            // Endpoint metadata includes the controller's class-level attributes, so marking a
            // controller covers all of its actions.
            var attribute = endpoint?.Metadata.GetMetadata<ApplyAccessMiddlewareAttribute>();
            if (attribute != null) // Check if ApplyAccessMiddlewareAttribute is present
            {
                string requestedPath = context.Request.Path;

                // Without this header no authentication is attempted and the request passes
                // straight on.
                if (context.Request.Headers.ContainsKey("Authorization"))
                {
                    // Authenticate the access token to get the user ID
                    var authResult = await context.AuthenticateAsync();

                    // Get the user ID from the authenticated token claims
                    if (authResult.Succeeded && authResult.Principal != null)
                    {
                        var userIdClaim = authResult.Principal.Claims.FirstOrDefault(c => c.Type == ClaimTypes.NameIdentifier);
                        if (userIdClaim != null) // Fetch the user from the database using the user ID
                        {
                            var userIdString = userIdClaim?.Value;
                            if (!string.IsNullOrEmpty(userIdString) && Guid.TryParse(userIdString, out Guid userId))
                            {
                                // Both navigations are loaded: userRole decides whether the path
                                // check applies, and Role supplies the permission list.
                                var user = await _context.Users
                                .Include(user => user.userRole)
                                .Include(user => user.Role).ThenInclude(role => role.Permissions)
                                .ThenInclude(perm => perm.AppService)
                                .Where(x => x.Id == userId)
                                    .FirstOrDefaultAsync();
                            if (user != null)
                            {
                                if (user.userRole.Name == "adminstaff" || user.userRole.Name == "staff")
                                {
                                    var appNameList = user.Role.Permissions.Select(x => x.AppService.Name).ToList();

                                    foreach (var name in appNameList)
                                    {
                                        // An app service named "Cover Templates" becomes
                                        // "/cover-templates".
                                        var modifiedStr = "/" + name.Replace(" ", "-").ToLower();

                                        // A slash is appended to both sides so only whole segments
                                        // match: "/api/cover-templates/5/" contains
                                        // "/cover-templates/", while a name giving "/cover" fails
                                        // because "/cover/" is absent. Matching ignores case and
                                        // may hit any segment, not just the first.
                                        if ((requestedPath.ToLower() + "/").Contains(modifiedStr + "/"))
                                        {
                                            await _next(context);
                                            return;
                                        }
                                    }

                                    // Reached when no permitted name matched, including when the
                                    // role has no permissions. The plain-text body ends the
                                    // response without calling the next middleware.
                                    context.Response.StatusCode = 403; // Forbidden
                                    await context.Response.WriteAsync("Access to this path is restricted.");
                                    return;
                                }
                            }
                            }
                        }
                    }
                }
            }

            // If ApplyAccessMiddlewareAttribute is not present or user is not adminstaff or staff, bypass middleware
            await _next(context);
        }
    }
}
