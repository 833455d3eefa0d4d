/*
 * Contract for signing in and refreshing with the caller's IP address, each returning a Response
 * wrapper, plus making an internal communication token.
 */
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.TokenGenerations;

namespace RevenueDataExchange.WebApi.Interface
{
    public interface IAccountService
    {
        Task<Response<AuthenticationResponse>> AuthenticateAsync(AuthenticationRequest request, string ipAddress);
        Task<Response<AuthenticationRefreshTokenResponse>> RefreshAuthenticationAsync(RefreshTokenRequest request, string ipAddress);

        /// <summary>
        /// Synchronous, unlike the other two, and the signing key is passed in as PEM text.
        /// </summary>
        string GetInternalCommunicationToken(string issuer, string audience, string privateKeyPem);
    }
}
