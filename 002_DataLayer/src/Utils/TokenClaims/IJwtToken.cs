/*
 * Declares reading the caller's id and issuing a signed token.
 */
namespace DataLayer.Utils.TokenClaims
{
    public interface IJwtToken
    {
        Guid ExtractUserId();
        string GenerateToken(Guid userId, string role);
    }
}
