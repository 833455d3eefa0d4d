/*
 * Helpers used around sign-in: ToJwtString writes a built token in compact form, and
 * ValidateAppProfile checks an ApplicationProfiles row and returns a success flag with a message.
 */
using System.IdentityModel.Tokens.Jwt;
using RevenueDataExchange.WebApi.Entities;

namespace RevenueDataExchange.WebApi.Helpers
{
    public static class Extensions
    {
        public static string ToJwtString(this JwtSecurityToken token)
        {
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// Refuses a missing profile and one whose expiry date has passed.
        /// </summary>
        public static Task<(bool, string)> ValidateAppProfile(this ApplicationProfiles? profile)
        {
            if (profile is null)
                return Task.FromResult((false, "Application Profile Was Not Found"));

            // A profile with no expiry date counts as expired. The date is compared with UtcNow,
            // so it has to be stored in UTC, and an ExpiryDate equal to the current instant
            // already fails.
            if (profile.ExpiryDate is null || profile.ExpiryDate <= DateTime.UtcNow)
                return Task.FromResult((false, $"Application Profile [{profile.Username}] Has Expired"));

            return Task.FromResult((true, string.Empty));
        }
    }
}
