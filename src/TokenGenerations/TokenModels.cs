/*
 * Request and response shapes for issuing tokens, plus the category enum whose member names travel
 * inside tokens as a claim value.
 */
using System.IdentityModel.Tokens.Jwt;

namespace RevenueDataExchange.WebApi.TokenGenerations
{
    public enum TokenCategories
    {
        Access,
        Refresh
    }

    public class TokenRequest
    {
        public string UserName { get; set; } = string.Empty;
    }

    public class TokenResponse
    {
        public JwtSecurityToken Token { get; set; } = null!;
        public string RefreshToken { get; set; } = string.Empty;
    }
}
