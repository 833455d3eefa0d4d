/*
 * Contract for looking up client credential records by IP address and for reading the remote IP
 * address from an HTTP context accessor.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Model;
using System.Net;

namespace RevenueDataExchange.WebApi.Interface
{
    public interface ICustomDbContext
    {
        Task<Response<List<ClientCredentials>>> UserAccessDetails(string ipAddress);
        IPAddress GetRemoteIPAddress(IHttpContextAccessor context);
    }
}
