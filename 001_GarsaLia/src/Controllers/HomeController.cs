/*
 * Answers an unauthenticated GET on the site root with a fixed service name and version, plus the
 * request's scheme and host.
 */
using BusinessLayer.ApiResponses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace GarsaLia.Controllers
{
    [Route("/")]
    [ApiController]
    public class HomeController : Controller
    {
        [HttpGet("/")]
        public IActionResult Index()
        {
            return Ok(new { Message = "garsalia-api", Version = "2.0.0", Route = Request.Scheme, Url = Request.Host });
        }
    }
}
