/*
 * Carries four mutable strings: an encrypted AES key and IV, plus an RSA key pair.
 */
namespace RevenueDataExchange.WebApi.Helpers.Encryptions
{
    /// <summary>
    /// As a record, two instances are equal when all four strings match.
    /// </summary>
    public record AESClientPackage
    {
        public string EncryptedAesKey { get; set; }
        public string EncryptedAesIv { get; set; }
        public string RsaPrivateKey { get; set; }
        public string RsaPublicKey { get; set; }
    }
}
