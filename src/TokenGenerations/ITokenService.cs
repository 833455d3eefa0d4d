using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using RevenueDataExchange.WebApi.Constants;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Model;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace RevenueDataExchange.WebApi.TokenGenerations
{
    public interface ITokenService
    {
        /// <summary>
        /// Signs a token of the given category for the user who signs in.
        /// </summary>
        TokenResponse GenerateToken(AuthenticationRequest request, TokenCategories category);
        /// <summary>
        /// Signs a token of the given category once the request's refresh token is proved to be
        /// one this program signed, unexpired, for the same user; throws otherwise.
        /// </summary>
        TokenResponse GenerateToken(RefreshTokenRequest request, TokenCategories category);
        Task<TokenResponse> GenerateTokensAsync(Authentication user, string ipAddress);
        Task<TokenResponse> RefreshTokenAsync(RefreshTokenRequest request, string ipAddress);
        /// <summary>
        /// Synchronous and takes no IP address, unlike GenerateTokensAsync.
        /// </summary>
        TokenResponse GenerateApiTokens(TokenRequest request);
        /// <summary>
        /// Synchronous, yet unlike GenerateApiTokens it still takes the caller's IP address.
        /// </summary>
        TokenResponse RefreshApiToken(RefreshTokenRequest request, string ipAddress);
        /// <summary>
        /// Reports through a bool whether the token was revoked.
        /// </summary>
        Task<bool> RevokeTokenAsync(string token, string ipAddress);
    }
}
