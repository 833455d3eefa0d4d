/*
 * Authorization filter that resolves IApiKeyValidator from the request's services on every call,
 * because an attribute instance cannot receive constructor injection. It sets a 401 result when
 * the header is missing, empty or refused.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace RevenueDataExchange.WebApi.Filters
{
    /// <summary>
    /// 401 unless the X-Api-Key header holds a key that IApiKeyValidator accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ApiKeyAttribute : Attribute, IAuthorizationFilter
    {
        public const string HeaderName = "X-Api-Key";

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var validator = context.HttpContext.RequestServices.GetRequiredService<IApiKeyValidator>();
            // When the header is repeated, only its first value is checked.
            var apiKey = context.HttpContext.Request.Headers[HeaderName].FirstOrDefault();

            if (string.IsNullOrEmpty(apiKey) || !validator.IsValid(apiKey))
            {
                context.Result = new UnauthorizedResult();
            }
        }
    }
}
