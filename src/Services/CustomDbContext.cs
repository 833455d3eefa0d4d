/*
 * Works out the caller's IPv4 address and decides which active client credentials that address may
 * use. GetRemoteIPAddress prefers the connection's IPv4 address and unwraps IPv4-mapped IPv6
 * addresses. It reads X-Forwarded-For only for loopback callers. UserAccessDetails filters active
 * credential rows by their semicolon-separated IP allow list and keeps those for the
 * checkAccountStatus method. It reports failure when none remain, and failures come back as
 * unsuccessful Responses rather than exceptions.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Model;
using System.Net;
using System.Net.Sockets;

namespace RevenueDataExchange.WebApi.Services
{
    public class CustomDbContext : ICustomDbContext
    {
        private readonly AppDbContext _context;
        private readonly AppSettings   _appSettings;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IAccountService _accountService;
        private readonly IApplicationEncryptionKey _iApplicationEncryptionKey;

        public CustomDbContext(AppDbContext context, IOptions<AppSettings> appSettings, IHttpContextAccessor httpContextAccessor, 
            IAccountService accountService, IApplicationEncryptionKey iApplicationEncryptionKey)
        {
            _context = context;
            _appSettings = appSettings.Value;
            _httpContextAccessor = httpContextAccessor;
            _accountService = accountService;
            _iApplicationEncryptionKey = iApplicationEncryptionKey;
        }

        /// <summary>
        /// Reads from the accessor passed in, not the injected one; throws when there is no HTTP
        /// context or no remote address.
        /// </summary>
        public IPAddress GetRemoteIPAddress(IHttpContextAccessor context)
        {
            // Get remote IP address
            var remoteIpAddress = context.HttpContext?.Connection.RemoteIpAddress;

            if (remoteIpAddress == null)
            {
                throw new InvalidOperationException("Remote IP Address is not available.");
            }

            // Check if it's an IPv4 address
            if (remoteIpAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                return remoteIpAddress;
            }

            // Check if it's an IPv4-mapped IPv6 address
            if (remoteIpAddress.IsIPv4MappedToIPv6)
            {
                return remoteIpAddress.MapToIPv4(); // Convert IPv6-mapped IPv4 to IPv4
            }

            // Alternatively, use X-Forwarded-For header for load-balanced environments or proxies;
            // only a proxy on this machine (a loopback caller) is trusted to set it
            var forwardedHeader = context.HttpContext?.Request.Headers["X-Forwarded-For"].FirstOrDefault();

            // IPv4 loopback has already returned above, so in practice only the IPv6 loopback ::1
            // gets here with the header honoured; for other IPv6 callers the header is ignored.
            if (!string.IsNullOrEmpty(forwardedHeader) && IPAddress.IsLoopback(remoteIpAddress))
            {
                // Forwarded header can contain multiple IPs, so we split and check for valid IPv4
                var ipAddresses = forwardedHeader.Split(',', StringSplitOptions.RemoveEmptyEntries);

                foreach (var ip in ipAddresses)
                {
                    if (IPAddress.TryParse(ip.Trim(), out var parsedIp) && parsedIp.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return parsedIp;
                    }
                }
            }

            return remoteIpAddress; // Return the original if no IPv4 found
        }

        public async Task<Response<List<ClientCredentials>>> UserAccessDetails(string ipAddress)
        {
            try
            {
                // Loads all credentials and keeps the active ones in memory.
                var clientAccountChecks = (await _context.ClientCredentials.ToListAsync())
                    .Where(z => z.IsActive).ToList();

                if (clientAccountChecks.Count == 0)
                    return new Response<List<ClientCredentials>>($"API Account Was Not Found", enums.UnSuccessful);

                var modifiedResponse = new List<ClientCredentials>();

                foreach (var userAccount in clientAccountChecks)
                {
                    if (String.IsNullOrEmpty(userAccount.IPAddress.Trim()) == false)
                    {
                        var newAllowedIP = userAccount.IPAddress.Split(';').ToList();

                        var CheckAccessStatus = newAllowedIP.Where(x => x == ipAddress).Count();

                        if (CheckAccessStatus == 0) continue;

                        // Only rows for the checkAccountStatus method are returned; rows for other
                        // methods are dropped even when the address matches.
                        if (userAccount.MethodName == "checkAccountStatus")
                        {
                            modifiedResponse.Add(userAccount);
                        }

                    }
                    else
                    {
                        if (userAccount.MethodName == "checkAccountStatus")
                        {
                            modifiedResponse.Add(userAccount);
                        }
                    }
                }

                // Every kept row already satisfies both conditions, so this list is non-empty
                // exactly when modifiedResponse is.
                var checkanyListStatus = modifiedResponse.Where(m => m.MethodName == "checkAccountStatus" && m.IsActive).ToList();

                if (checkanyListStatus.Count != 0)
                {
                    return new Response<List<ClientCredentials>>(enums.Successful, modifiedResponse);
                }
                else
                {
                    return new Response<List<ClientCredentials>>($"External API Access Refused From This IP Address: [{ipAddress}], Please Contact BelvoVex Support", enums.UnSuccessful);
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a row with a null IPAddress failing on Trim, becomes an
                // unsuccessful response carrying its message.
                return new Response<List<ClientCredentials>>(ex.Message, enums.UnSuccessful);
            }
        }

    }
}
