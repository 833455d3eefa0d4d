/*
 * Stores the key set for one external API code behind IApplicationEncryptionKey. ServiceManager
 * reads the active row for the caller's code, opens AESKey and AESIv with PrivateKey to encrypt or
 * decrypt payment notifications, and returns the still-wrapped values together with the private
 * key from RenewSecretKeyAsync.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueDataExchange.WebApi.Entities
{
    /// <summary>
    /// One RSA pair with its RSA-wrapped AES key and IV, kept per external API code. Only one row
    /// per code is not revoked at a time.
    /// </summary>
    [Table(nameof(ApplicationEncryptionKey), Schema = "dbo")]
    public class ApplicationEncryptionKey : Entity<ApplicationEncryptionKeyId>
    {
        /// <summary>
        /// Lets Entity Framework create instances when it reads rows; application code uses the
        /// full constructor.
        /// </summary>
        private ApplicationEncryptionKey()
        {
        }

        public ApplicationEncryptionKey(ApplicationEncryptionKeyId id, DateTime createdAt, string externalApiCode, string externalApiName,
            string publicKey, string privateKey, bool isRevoked, DateTime? expiresAt, DateTime? revokedAt, string sharedKey,
            string version, string merchantCode, string aesKey, string aesIv) : base(id)
        {
            CreatedAt = createdAt;
            ExternalApiCode = externalApiCode;
            ExternalApiName = externalApiName;
            PublicKey = publicKey;
            PrivateKey = privateKey;
            IsRevoked = isRevoked;
            ExpiresAt = expiresAt;
            RevokedAt = revokedAt;
            SharedKey = sharedKey;
            Version = version;
            MerchantCode = merchantCode;
            // AESKey and AESIv hold RSA cipher text, not usable AES values; GetAesKeyAsync
            // decrypts both with PrivateKey before any AES call.
            AESKey = aesKey;
            AESIv = aesIv;
        }

        public string ExternalApiCode { get; set; } = string.Empty;
        public string ExternalApiName { get; set; } = string.Empty;
        public string PublicKey { get; set; } = string.Empty;
        /// <summary>
        /// Kept as Base64 PKCS#1 text in the format RsaEncryption exports, and sent to the caller
        /// by RenewSecretKeyAsync so the caller can open AESKey and AESIv.
        /// </summary>
        public string PrivateKey { get; set; } = string.Empty;
        public bool IsRevoked { get; set; }
        public DateTime? ExpiresAt { get; set; }
        public DateTime? RevokedAt { get; set; }
        public string SharedKey { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string AESKey { get; set; } = string.Empty;
        public string AESIv { get; set; } = string.Empty;
    }
}
