/*
 * Issues JWTs and refresh tokens by two routes that share one signing key and settings. In the
 * stateless route, GenerateApiTokens pairs an access JWT with a refresh JWT. RefreshApiToken and
 * the second GenerateToken first check a presented refresh JWT's signature, issuer, audience,
 * expiry, name and category before minting more. In the stored route, GenerateTokensAsync saves a
 * random refresh token row, RefreshTokenAsync rotates it by revoking the old row and linking its
 * successor, and RevokeTokenAsync revokes without a successor.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Model;

namespace RevenueDataExchange.WebApi.TokenGenerations
{
    /// <summary>
    /// Signs auth keys and refresh tokens with JwtSettings. A refresh token is a JWT for another
    /// audience, so the bearer scheme never accepts it as an auth key.
    /// </summary>
    public class TokenService : ITokenService
    {
        /// <summary>
        /// ValidateRefreshToken compares this claim's value with nameof(TokenCategories.Refresh),
        /// while CreateToken writes category.ToString(), so renaming an enum member breaks every
        /// token already issued under the old name.
        /// </summary>
        private const string CategoryClaim = "token_category";
        private readonly JwtSettings _jwtSettings;
        private readonly AppDbContext _context;

        public TokenService(IOptions<JwtSettings> jwtSettings, AppDbContext context)
        {
            _jwtSettings = jwtSettings.Value;
            _context = context;
        }

        /// <summary>
        /// The category picks lifetime and audience; RefreshToken keeps its empty default because
        /// only one JWT is made.
        /// </summary>
        public TokenResponse GenerateToken(AuthenticationRequest request, TokenCategories category)
        {
            return new TokenResponse { Token = CreateToken(request.UserName, category) };
        }

        /// <summary>
        /// ValidateRefreshToken throws before anything is signed. The requested category is
        /// independent of the validated one, so passing Access trades a refresh JWT for an access
        /// key.
        /// </summary>
        public TokenResponse GenerateToken(RefreshTokenRequest request, TokenCategories category)
        {
            ValidateRefreshToken(request);
            return new TokenResponse { Token = CreateToken(request.UserName, category) };
        }

        /// <summary>
        /// Each call to CreateToken draws a fresh jti, so the two tokens differ even though they
        /// carry the same name and are issued together.
        /// </summary>
        public TokenResponse GenerateApiTokens(TokenRequest request)
        {
            return new TokenResponse
            {
                Token = CreateToken(request.UserName, TokenCategories.Access),
                RefreshToken = CreateToken(request.UserName, TokenCategories.Refresh).ToJwtString()
            };
        }

        /// <summary>
        /// Nothing is persisted here: the presented refresh JWT is not marked as used, and its
        /// acceptance rests only on signature, claims and expiry.
        /// </summary>
        public TokenResponse RefreshApiToken(RefreshTokenRequest request, string ipAddress)
        {
            ValidateRefreshToken(request);
            return GenerateApiTokens(new TokenRequest { UserName = request.UserName });
        }

        /// <summary>
        /// 64 random bytes encode to an 88-character Base64 string, ending in one '=' pad. Created
        /// and Expires each read the clock separately.
        /// </summary>
        public async Task<TokenResponse> GenerateTokensAsync(Authentication user, string ipAddress)
        {
            var refreshToken = new UserRefreshTokens
            {
                Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64)),
                Created = DateTime.UtcNow,
                Expires = DateTime.UtcNow.AddMinutes(_jwtSettings.RefreshTokenExpirationInMinutes),
                CreatedByIp = ipAddress,
                AuthenticationId = user.Id
            };
            _context.RefreshTokens.Add(refreshToken);
            // This save commits the new row on its own, so when RefreshTokenAsync calls this
            // method the successor is stored before the old row is marked revoked in a second
            // save.
            await _context.SaveChangesAsync();

            return new TokenResponse { Token = CreateToken(user.UserName, TokenCategories.Access), RefreshToken = refreshToken.Token };
        }

        public async Task<TokenResponse> RefreshTokenAsync(RefreshTokenRequest request, string ipAddress)
        {
            // Include loads the owning Authentication so the user name check and
            // GenerateTokensAsync can use it without another query.
            var stored = await _context.RefreshTokens.Include(t => t.Authentication)
                .FirstOrDefaultAsync(t => t.Token == request.RefreshToken);

            // Missing, inactive and wrong-user tokens all give the same message, so the caller
            // cannot tell them apart.
            if (stored is null || !stored.IsActive || stored.Authentication.UserName != request.UserName)
                throw new SecurityTokenException("Invalid Refresh Token");

            var response = await GenerateTokensAsync(stored.Authentication, ipAddress);
            stored.Revoked = DateTime.UtcNow;
            stored.RevokedByIp = ipAddress;
            // ReplacedByToken links each rotated row to its successor, forming a chain from the
            // first token to the current one.
            stored.ReplacedByToken = response.RefreshToken;
            stored.ReasonRevoked = "Replaced by new token";
            await _context.SaveChangesAsync();

            return response;
        }

        /// <summary>
        /// Unknown or already inactive tokens give false instead of throwing. ReplacedByToken stays
        /// unset, and ReasonRevoked tells this case apart from rotation.
        /// </summary>
        public async Task<bool> RevokeTokenAsync(string token, string ipAddress)
        {
            var stored = await _context.RefreshTokens.FirstOrDefaultAsync(t => t.Token == token);

            if (stored is null || !stored.IsActive)
                return false;

            stored.Revoked = DateTime.UtcNow;
            stored.RevokedByIp = ipAddress;
            stored.ReasonRevoked = "Revoked without replacement";
            await _context.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// With settings of, say, 15 and 1440 minutes, an access JWT expires 15 minutes after now
        /// and a refresh JWT 24 hours after. nbf is the same instant, so a token is usable at once.
        /// </summary>
        private JwtSecurityToken CreateToken(string userName, TokenCategories category)
        {
            var minutes = category == TokenCategories.Refresh ? _jwtSettings.RefreshTokenExpirationInMinutes : _jwtSettings.TokenExpirationInMinutes;

            return new JwtSecurityToken(
                issuer: _jwtSettings.Issuer,
                audience: AudienceOf(category),
                claims: new[]
                {
                    new Claim(ClaimTypes.Name, userName),
                    new Claim(CategoryClaim, category.ToString()),
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
                },
                notBefore: DateTime.UtcNow,
                expires: DateTime.UtcNow.AddMinutes(minutes),
                signingCredentials: new SigningCredentials(SigningKey(), SecurityAlgorithms.HmacSha256));
        }

        /// <summary>
        /// ValidateToken checks signature, issuer, audience and lifetime. ClockSkew of zero drops
        /// the handler's default five-minute tolerance, so a token fails at its exact exp. An
        /// access JWT fails here because its audience lacks the /refresh suffix.
        /// </summary>
        private void ValidateRefreshToken(RefreshTokenRequest request)
        {
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = _jwtSettings.Issuer,
                ValidAudience = AudienceOf(TokenCategories.Refresh),
                IssuerSigningKey = SigningKey(),
                ClockSkew = TimeSpan.Zero
            };

            ClaimsPrincipal principal;
            try
            {
                principal = new JwtSecurityTokenHandler().ValidateToken(request.RefreshToken, parameters, out _);
            }
            catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
            {
                throw new SecurityTokenException("Invalid Refresh Token");
            }

            // Only the request's name is trimmed. A token minted for "alice" passes with "alice ",
            // but one minted for "alice " never matches any request.
            if (principal.FindFirstValue(ClaimTypes.Name) != request.UserName?.Trim()
                || principal.FindFirstValue(CategoryClaim) != nameof(TokenCategories.Refresh))
                throw new SecurityTokenException("Invalid Refresh Token");
        }

        /// <summary>
        /// With Audience "rdx", a refresh token gets "rdx/refresh", while an access token keeps
        /// "rdx".
        /// </summary>
        private string AudienceOf(TokenCategories category)
        {
            return category == TokenCategories.Refresh ? $"{_jwtSettings.Audience}/refresh" : _jwtSettings.Audience;
        }

        /// <summary>
        /// A new key object is built on every call from the same UTF-8 bytes. Changing
        /// JwtSettings.Key therefore invalidates every outstanding JWT signed here.
        /// </summary>
        private SymmetricSecurityKey SigningKey()
        {
            return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtSettings.Key));
        }
    }
}
