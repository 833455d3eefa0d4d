/*
 * Contract for reading, storing and updating encryption key records keyed by an external API code,
 * and for rotating their RSA keys and AES key and IV.
 */
using AutoMapper;
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Interface.Encryptions;
using Microsoft.EntityFrameworkCore;

namespace RevenueDataExchange.WebApi.Interface
{
    public interface IApplicationEncryptionKey
    {
        Task<ApplicationEncryptionKey> GetActiveEncryptionKey(string externalApiCode, CancellationToken cancellationToken = default);
        Task<List<ApplicationEncryptionKey>> GetAllActiveEncryptionKey(CancellationToken cancellationToken = default);
        /// <summary>
        /// The AES key and IV arrive already encrypted, as strings, alongside the RSA key pair and
        /// version.
        /// </summary>
        Task<ApplicationEncryptionKey> StoreEncryptionKey(string externalApiCode, string externalApiName, string publicKey, string privateKey, string version, string encryptedAesKey, string encryptedAesIv, CancellationToken cancellationToken = default);
        Task<ApplicationEncryptionKey> UpdateEncryptionKey(string externalApiCode, string publicKey, string privateKey, string version, DateTime? expiresAt, bool isActive, string encryptedAesKey, string encryptedAesIv, CancellationToken cancellationToken = default);
        /// <summary>
        /// The two rotation methods and IsValidPem take no cancellation token and report their
        /// outcome as a bool.
        /// </summary>
        Task<bool> DoPrivatePublicKeyRotation(string externalApiCode, string externalApiName, string currentVersion);
		Task<bool> UpdateAesKeyIVForRotation(string externalApiCode, string externalApiName, string rsaPublicKey, string rsaPrivateKey, string currentVersion);
        bool IsValidPem(string pem);
    }
}
