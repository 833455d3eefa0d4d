/*
 * Wraps BCrypt. HashPassword salts each call, so two hashes of one password differ, and
 * CheckPassword verifies an access key against a stored hash, as ValidateCredentialsAsync does.
 */
namespace RevenueDataExchange.WebApi.Helpers
{
    public static class EncryptionHelper
    {
        public static string HashPassword(string password)
        {
            return BCrypt.Net.BCrypt.HashPassword(password);
        }

        public static bool CheckPassword(string password, string passwordHash)
        {
            return BCrypt.Net.BCrypt.Verify(password, passwordHash);
        }
    }
}
