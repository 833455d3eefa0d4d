/*
 * Trims a generated OpenAPI document to the operations allowed for the role named in the "role"
 * query parameter of the request's Referer header. If there is no referer, the URI is malformed or
 * there is no role parameter, the document is left unchanged. Actions with no AuthorizeAttribute,
 * or with one that sets no Roles, are always kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace RevenueDataExchange.WebApi.Swaggers
{
    public class RoleDocumentFilter : IDocumentFilter
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public RoleDocumentFilter(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            // Referer is the page that requested the JSON, such as a Swagger UI page opened with
            // ?role=Clerk.
            var referer = httpContext?.Request.Headers.Referer.FirstOrDefault();

            if (string.IsNullOrEmpty(referer))
            {
                return;
            }

            Uri refererUri;
            try
            {
                refererUri = new Uri(referer);
            }
            catch (UriFormatException)
            {
                return;
            }

            var queryParams = System.Web.HttpUtility.ParseQueryString(refererUri.Query);
            var roleParam = queryParams.Get("role");

            if (string.IsNullOrEmpty(roleParam))
            {
                return;
            }

            var pathsToRemove = new List<string>();

            foreach (var apiDesc in context.ApiDescriptions)
            {
                var authorizeAttributes = apiDesc.CustomAttributes()
                    .OfType<AuthorizeAttribute>()
                    .Select(a => a.Roles)
                    .Distinct();

                // If any action has specific roles
                if (authorizeAttributes.Any())
                {
                    // Only the first distinct Roles value counts, so roles from any later
                    // AuthorizeAttribute are ignored.
                    var mergedRoles = authorizeAttributes.FirstOrDefault();

                    if (mergedRoles != null)
                    {
                        // Roles="Admin,Clerk" with role=Clerk keeps the path. With role=Guest it
                        // is removed. The match is exact and case-sensitive, and spaces around the
                        // commas are not trimmed.
                        var roleList = mergedRoles.Split(',');
                        if (!roleList.Contains(roleParam))
                        {
                            // The leading slash is added so the value matches the keys in
                            // swaggerDoc.Paths.
                            pathsToRemove.Add($"/{apiDesc.RelativePath}");
                        }
                    }
                }
            }

            // Remove paths that don't match the role
            pathsToRemove.ForEach(x => swaggerDoc.Paths.Remove(x));
        }
    }
}
