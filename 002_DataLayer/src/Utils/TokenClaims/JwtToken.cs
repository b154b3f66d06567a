/*
 * Issues HMAC-SHA256 signed JWTs carrying a user id and a role, and reads the id back from the
 * current request's claims. Settings come from the Jwt section of configuration on every call
 * rather than being held by the class.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;

namespace DataLayer.Utils.TokenClaims
{
    public class JwtToken : IJwtToken
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IConfiguration _configuration;

        public JwtToken(IHttpContextAccessor httpContextAccessor, IConfiguration configuration)
        {
            _httpContextAccessor = httpContextAccessor;
            _configuration = configuration;
        }

        /// <summary>
        /// The caller's id from the current request's token; Guid.Empty outside a request.
        /// </summary>
        public Guid ExtractUserId()
        {
            var claim = _httpContextAccessor.HttpContext?.User.FindFirst(ClaimTypes.NameIdentifier);
            // A missing claim or a value that is not a GUID also yields Guid.Empty, so callers see
            // that one value for every failure.
            return claim != null && Guid.TryParse(claim.Value, out var userId) ? userId : Guid.Empty;
        }

        public string GenerateToken(Guid userId, string role)
        {
            // The signing key is the UTF-8 bytes of the Jwt:Key setting.
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["Jwt:Key"]));
            var token = new JwtSecurityToken(
                _configuration["Jwt:Issuer"],
                _configuration["Jwt:Audience"],
                new[] { new Claim(ClaimTypes.NameIdentifier, userId.ToString()), new Claim(ClaimTypes.Role, role), new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()) },
                expires: DateTime.UtcNow.AddMinutes(double.Parse(_configuration["Jwt:Minutes"] ?? "30")),
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
