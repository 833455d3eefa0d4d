namespace RevenueDataExchange.WebApi.Helpers
{
    public class AppSettings
    {
        public string MerchantCode { get; set; } = string.Empty;

        /// <summary>
        /// Months an encryption key stays valid.
        /// </summary>
        public int EncryptionKeyExpires { get; set; } = 12;

        /// <summary>
        /// The key that [ApiKey] endpoints expect in the X-Api-Key header.
        /// </summary>
        public string ApiKey { get; set; } = string.Empty;
    }

    public class JwtSettings
    {
        public string Key { get; set; } = string.Empty;
        public string Issuer { get; set; } = string.Empty;
        public string Audience { get; set; } = string.Empty;
        public int TokenExpirationInMinutes { get; set; } = 30;
        public int RefreshTokenExpirationInMinutes { get; set; } = 1440;
    }
}
