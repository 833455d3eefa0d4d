/*
 * Runs before the action and only checks that each of the three credential headers has a non-blank
 * first value; ServiceManager.ValidateCredentialsAsync then checks the values against the
 * Authentications table. When a header is missing, the 401 carries a Response envelope whose
 * Message names the three headers.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using RevenueDataExchange.WebApi.Helpers;

namespace RevenueDataExchange.WebApi.Filters
{
    /// <summary>
    /// 401 unless the MerchantCode, SecretKey and AccessKey headers are all present; the action
    /// checks their values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AutheticationProcessAttribute : Attribute, IAuthorizationFilter
    {
        /// <summary>
        /// Header lookup in ASP.NET Core ignores case, so a header sent as merchantcode also counts
        /// as MerchantCode.
        /// </summary>
        private static readonly string[] RequiredHeaders = { "MerchantCode", "SecretKey", "AccessKey" };

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var headers = context.HttpContext.Request.Headers;

            if (RequiredHeaders.Any(name => string.IsNullOrWhiteSpace(headers[name].FirstOrDefault())))
            {
                context.Result = new UnauthorizedObjectResult(new Response<object>("Missing MerchantCode, SecretKey or AccessKey header."));
            }
        }
    }
}
