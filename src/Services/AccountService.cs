/*
 * Authenticates API clients against stored client credentials and application profiles, and issues
 * JWTs. AuthenticateAsync checks the credential record, then the active profile for the same user
 * name, then the password, in that order. It then asks the token service for an access token and a
 * refresh token. RefreshAuthenticationAsync repeats the credential checks and issues only a new
 * access token. Both turn any thrown exception into a failed Response carrying its message, so
 * callers get the text of the first failing check rather than an exception.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.TokenGenerations;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace RevenueDataExchange.WebApi.Services
{
    public class AccountService : IAccountService
    {

        /// <summary>
        /// Only TokenExpirationInMinutes is read from these settings, as the lifetime of internal
        /// communication tokens.
        /// </summary>
        private readonly JwtSettings _jwtSettings;
        private readonly AppDbContext _context;
        private readonly AppSettings _appSettings;
        private readonly ITokenService _iTokenService;
        private readonly IMapper _mapper;
        private readonly IApplicationEncryptionKey _iApplicationEncryptionKey;

        public AccountService(IOptions<JwtSettings> jwtSettings,
                                AppDbContext context,
                                IOptions<AppSettings> appSettings,
                                IApplicationEncryptionKey iApplicationEncryptionKey,
                                ITokenService iTokenService,
                                IMapper mapper)
        {
            _jwtSettings = jwtSettings.Value;
            _context = context;
            _appSettings = appSettings.Value;
            _iTokenService = iTokenService;
            _mapper = mapper;
            _iApplicationEncryptionKey = iApplicationEncryptionKey;
        }

        public async Task<Response<AuthenticationResponse>> AuthenticateAsync(AuthenticationRequest request, string ipAddress)
        {
            try
            {

                // Loads every credential row and matches in memory after trimming both sides, so a
                // stored "client " matches a request for " client".
                var remoteClientChecks = (await _context.ClientCredentials.ToListAsync()).Where(a => a.UserName!.Trim() == request.UserName.Trim()).FirstOrDefault();

                // The profile lookup is exact, without trimming, and considers only active
                // profiles, so it can come back null even when the credential lookup above found a
                // row.
                var applicationProfiles = await _context.ApplicationProfiles.FirstOrDefaultAsync(a => a.Username == request.UserName && a.IsActive);


                if (remoteClientChecks is null)
                    throw new KeyNotFoundException($"Application [{request.UserName}] Not Found");

                if (!remoteClientChecks.IsActive)
                    throw new Exception($"Sorry! User Account [{request.UserName}] Was Disable To Process");


                // ValidateAppProfile yields a pair: Item1 is the pass flag and Item2 is the
                // message that becomes the failure text.
                var expired = (await applicationProfiles.ValidateAppProfile())!;
                if (!(bool)expired.Item1)
                    throw new Exception(expired.Item2);

                // The password is compared only after the account and profile checks pass, so an
                // unknown or disabled account is reported as such before any password comparison.
                if (!EncryptionHelper.CheckPassword(request.Password, remoteClientChecks.Password))
                    throw new Exception("Invalid Credentials!");

                // Looks up the newest unrevoked encryption key for the profile's client code; a
                // null ClientCode is looked up as an empty code.
                await _iApplicationEncryptionKey.GetActiveEncryptionKey(applicationProfiles.ClientCode ?? "");


                // The two calls pass the same request and differ only in the token category given
                // to the token service.
                var tokenResult = _iTokenService.GenerateToken(request, TokenCategories.Access);
                var refreshTokenResult = _iTokenService.GenerateToken(request, TokenCategories.Refresh);


                // Id is left empty and the role list is fixed to a single User role; the caller's
                // address is echoed back in IPV6SingleAddress.
                var authenticationModel = new AuthenticationResponse
                {
                    Id = "",
                    Email = remoteClientChecks.EmailAddress ?? "",
                    IPV6SingleAddress = ipAddress,
                    Roles = new List<string> { "User" },
                    IsVerified = true,
                    AuthKey = tokenResult.Token.ToJwtString(),
                    RefreshToken = refreshTokenResult.Token.ToJwtString()
                };

                return new Response<AuthenticationResponse>(authenticationModel, enums.Successful)
                {
                    IsSuccessful = true,
                    Message = "Authentication Successful.",
                    TransactionStatus = enums.Successful,
                    Error = enums.NoError
                };
            }
            catch (Exception ex)
            {
                // The single-string constructor builds the failed response; the exception type is
                // discarded, so not-found, disabled and invalid-credential cases differ only by
                // message.
                return new Response<AuthenticationResponse>(ex.Message);
            }
        }

        public async Task<Response<AuthenticationRefreshTokenResponse>> RefreshAuthenticationAsync(RefreshTokenRequest request, string ipAddress)
        {
            try
            {

                // Same in-memory, trimmed user-name match as in AuthenticateAsync; no password or
                // profile check takes place on refresh.
                var remoteClientChecks = (await _context.ClientCredentials.ToListAsync())
                    .Where(a => a.UserName!.Trim() == request.UserName.Trim())
                    .FirstOrDefault();


                if (remoteClientChecks is null)
                    throw new KeyNotFoundException($"Application [{request.UserName}] Not Found");

                if (remoteClientChecks.UserName!.Trim() != request.UserName.Trim())
                    throw new Exception($"Sorry! User Was Not Allowed [{request.UserName}] To Process");

                if (remoteClientChecks.IsActive == false)
                    throw new Exception($"Sorry! User [{request.UserName}] Was Disable To Process");

                // A refresh issues only a new access token; no new refresh token is returned.
                var tokenResult = _iTokenService.GenerateToken(request, TokenCategories.Access);

                // Expiration is taken from the token's ValidTo, which JwtSecurityToken reports in
                // UTC.
                var authenticationModel = new AuthenticationRefreshTokenResponse
                {
                    AuthKey = tokenResult.Token.ToJwtString(),
                    Expiration = tokenResult.Token.ValidTo
                };

                return new Response<AuthenticationRefreshTokenResponse>(authenticationModel, enums.Successful)
                {
                    IsSuccessful = true,
                    Message = "Authentication Successful.",
                    TransactionStatus = enums.Successful,
                    Error = enums.NoError
                };
            }
            catch (Exception ex)
            {
                return new Response<AuthenticationRefreshTokenResponse>(ex.Message);
            }
        }

        /// <summary>
        /// Fills 64 random bytes but converts only the first four to an Int32, so the result can be
        /// any int value, including negative ones.
        /// </summary>
        private static int RandomNumber()
        {
            byte[] rndBytes = new byte[64];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(rndBytes);
                return BitConverter.ToInt32(rndBytes, 0);
            }
        }

        public string GetInternalCommunicationToken(string issuer, string audience, string privateKeyPem)
        {
            // The PEM text is not parsed as a key: its UTF-8 bytes are used directly as the
            // HMAC-SHA256 secret, so a validator must hold the same string.
            var privateKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(privateKeyPem));
            var credentials = new SigningCredentials(privateKey, SecurityAlgorithms.HmacSha256);

            // The subject carries a single name claim set to the issuer; expiry is the current UTC
            // time plus the configured minutes, e.g. 30 gives a token valid for half an hour.
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new List<Claim> {
                        new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", issuer)
                    }),
                Expires = DateTime.UtcNow.AddMinutes(_jwtSettings.TokenExpirationInMinutes),
                Issuer = issuer,
                Audience = audience,
                SigningCredentials = credentials
            };

            var tokenHandler = new JwtSecurityTokenHandler();
            var token = tokenHandler.CreateToken(tokenDescriptor);

            // WriteToken serialises the signed token into the compact header.payload.signature
            // form.
            return tokenHandler.WriteToken(token);
        }

        private string GenerateHashPasswordForNewClient(string password = "<default-client-password>")
        {
            if (String.IsNullOrEmpty(password))
            {
                password = "<default-client-password>";
                return EncryptionHelper.HashPassword(password);
            }


            return EncryptionHelper.HashPassword("<client-password-8>");
        }


    }
}
