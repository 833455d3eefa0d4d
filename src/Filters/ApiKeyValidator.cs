/*
 * Compares the X-Api-Key header with AppSettings.ApiKey, which is read from IOptions once when the
 * validator is built.
 */
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Helpers;

namespace RevenueDataExchange.WebApi.Filters
{
    /// <summary>
    /// Accepts only the API key that AppSettings holds.
    /// </summary>
    public class ApiKeyValidator : IApiKeyValidator
    {
        private readonly AppSettings _appSettings;

        public ApiKeyValidator(IOptions<AppSettings> appSettings)
        {
            _appSettings = appSettings.Value;
        }

        public bool IsValid(string apiKey)
        {
            // An empty configured key refuses every request. The comparison is ordinal and
            // case-sensitive.
            return !string.IsNullOrEmpty(_appSettings.ApiKey) && apiKey == _appSettings.ApiKey;
        }
    }
}
