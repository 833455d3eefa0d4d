/*
 * Contract for deciding whether a supplied API key string is acceptable.
 */
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Model;

namespace RevenueDataExchange.WebApi.Filters
{
    public interface IApiKeyValidator
    {
        bool IsValid(string apiKey);
    }
}
