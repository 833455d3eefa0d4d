/*
 * Keeps per-API encryption key records in the database, revoking the current unrevoked record for
 * an API code through a raw SQL UPDATE before staging a replacement. StoreEncryptionKey and
 * UpdateEncryptionKey only add the new entity to the context. The revocation is therefore written
 * at once, while the new row waits for SaveChangesAsync, which the two rotation methods call. The
 * rotation methods get RSA keys and an encrypted AES key and IV from the encryption helper and
 * bump the build part of the version. IsValidPem checks PEM framing and the Base64 body.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Interface.Encryptions;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RevenueDataExchange.WebApi.Services
{

    public class ApplicationEncryptionKeyService : IApplicationEncryptionKey
    {
        private readonly AppDbContext _context;
        private readonly AppSettings _appSettings;
        private readonly IRsaAesEncryptionHelper _iRsaAesEncryptionHelper;

        public ApplicationEncryptionKeyService(AppDbContext context, IOptions<AppSettings> appSettings, IRsaAesEncryptionHelper iRsaEncryptionHelper)
        {
            _context = context;
            _appSettings = appSettings.Value;
            _iRsaAesEncryptionHelper = iRsaEncryptionHelper;
        }

        /// <summary>
        /// Returns the most recently created unrevoked key for the code, or null when there is
        /// none; older unrevoked rows are ignored.
        /// </summary>
        public async Task<ApplicationEncryptionKey?> GetActiveEncryptionKey(string externalApiCode, CancellationToken cancellationToken = default)
        {
            return await _context.ApplicationEncryptionKeys
                .Where(k => k.ExternalApiCode == externalApiCode && !k.IsRevoked)
                .OrderByDescending(k => k.CreatedAt)
                .FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// All unrevoked keys across every API code, newest first.
        /// </summary>
        public async Task<List<ApplicationEncryptionKey>> GetAllActiveEncryptionKey(CancellationToken cancellationToken = default)
        {
            return await _context.Set<ApplicationEncryptionKey>()
                .Where(k => !k.IsRevoked)
                .OrderByDescending(k => k.CreatedAt)
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Revokes the current key for the code and stages a new one; the caller must call
        /// SaveChangesAsync to persist the new row, whereas the revocation runs immediately.
        /// </summary>
        public async Task<ApplicationEncryptionKey> StoreEncryptionKey(string externalApiCode, string externalApiName,
                                                  string publicKey, string privateKey,
                                                  string version,
                                                  string encryptedAesKey, string encryptedAesIv, CancellationToken cancellationToken = default)
        {
            // Deactivate existing keys
            var currentActive = await _context.Set<ApplicationEncryptionKey>()
                                        .AsNoTracking()
                                        .FirstOrDefaultAsync(m => m.ExternalApiCode == externalApiCode && !m.IsRevoked, cancellationToken);

            // ExecuteSqlInterpolated sends the interpolated values as parameters and runs straight
            // away, outside the change tracker; the existing row was read with AsNoTracking, so no
            // tracked entity exists for it.
            if (currentActive is not null)
            {
                // Before making any other database calls or operations do this first
                _context.Database.ExecuteSqlInterpolated($"UPDATE ApplicationEncryptionKey SET IsRevoked = {"1"}, LastUpdatedAt = {DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff")}, LastUpdatedBy = {externalApiName} WHERE Id = {currentActive.Id.Value.ToString()}");


                // Only a null version or public key falls back to the revoked record's value; an
                // empty version string is kept here and then becomes 1.0.0 below.
                version = version ?? currentActive.Version;

                publicKey = publicKey ?? currentActive.PublicKey;
            }

            if (string.IsNullOrWhiteSpace(version))
                version = "1.0.0";

            // The new record expires EncryptionKeyExpires months after creation, e.g. 6 gives six
            // months; the shared key is blank and the merchant code comes from settings.
            var encryptionKey = new ApplicationEncryptionKey(
                id: ApplicationEncryptionKeyId.New(),
                createdAt: DateTime.UtcNow,
                externalApiCode: externalApiCode,
                externalApiName: externalApiName,
                publicKey: publicKey,
                privateKey: privateKey,
                isRevoked: false,
                expiresAt: DateTime.UtcNow.AddMonths(_appSettings.EncryptionKeyExpires),
                revokedAt: null,
                sharedKey: string.Empty,
                version: version,
                merchantCode: _appSettings.MerchantCode,
                aesKey: encryptedAesKey,
                aesIv: encryptedAesIv
            )
            { CreatedBy = "System Application" };

            // AddAsync only stages the insert; nothing is written until SaveChangesAsync.
            await _context.Set<ApplicationEncryptionKey>().AddAsync(encryptionKey, cancellationToken);

            return encryptionKey;
        }

        /// <summary>
        /// Same revoke-then-stage sequence as StoreEncryptionKey, but the external API name and any
        /// null key are taken from the record being replaced.
        /// </summary>
        public async Task<ApplicationEncryptionKey> UpdateEncryptionKey(string externalApiCode,
                                                                  string? publicKey,
                                                                  string? privateKey,
                                                                  string version,
                                                                  DateTime? expiresAt,
                                                                  bool isActive,
                                                                  string encryptedAesKey, string encryptedAesIv,
                                                                  CancellationToken cancellationToken = default)
        {
            // Unlike StoreEncryptionKey, this query tracks the entity, and the tracked copy still
            // shows IsRevoked as false in memory after the raw UPDATE below.
            var currentActive = await _context.Set<ApplicationEncryptionKey>()
                                            .Where(m => m.ExternalApiCode == externalApiCode && !m.IsRevoked)
                                            .FirstOrDefaultAsync(cancellationToken);

            if (currentActive is not null)
            {
                // Before making any other database calls or operations do this first
                _context.Database.ExecuteSqlInterpolated($"UPDATE ApplicationEncryptionKey SET IsRevoked = {"1"}, LastUpdatedAt = {DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff")}, LastUpdatedBy = {currentActive.ExternalApiName} WHERE Id = {currentActive.Id.Value.ToString()}");


                version = version ?? currentActive.Version;

                publicKey = publicKey ?? currentActive.PublicKey;
            }

            if (string.IsNullOrWhiteSpace(version))
                version = "1.0.0";

            // With no current record, the name becomes empty and the keys stay as passed, which
            // may be null.
            var encryptionKey = new ApplicationEncryptionKey(
                id: ApplicationEncryptionKeyId.New(),
                createdAt: DateTime.UtcNow,
                externalApiCode: externalApiCode,
                externalApiName: currentActive?.ExternalApiName ?? string.Empty,
                publicKey: publicKey ?? currentActive?.PublicKey,
                privateKey: privateKey ?? currentActive?.PrivateKey,
                isRevoked: false,
                expiresAt: DateTime.UtcNow.AddMonths(_appSettings.EncryptionKeyExpires),
                revokedAt: null,
                sharedKey: string.Empty,
                version: version,
                merchantCode: _appSettings.MerchantCode,
                aesKey: encryptedAesKey,
                aesIv: encryptedAesIv
            )
            { CreatedBy = "System Application" };

            await _context.Set<ApplicationEncryptionKey>().AddAsync(encryptionKey, cancellationToken);

            return encryptionKey;
        }

        public async Task<bool> DoPrivatePublicKeyRotation(string externalApiCode, string externalApiName, string currentVersion)
        {
            // A fresh RSA pair is generated and handed to the helper, whose package supplies the
            // RSA keys and the encrypted AES key and IV stored below.
            var (rsaPrivateKey, rsaPublicKey) = _iRsaAesEncryptionHelper.GenerateRsaKeyPair();

            AESClientPackage newAesPackage = _iRsaAesEncryptionHelper.PrepareAesClientPackage(rsaPublicKey, rsaPrivateKey);

            if (newAesPackage != null)
            {
                if (string.IsNullOrWhiteSpace(currentVersion))
                    currentVersion = "1.0.0";

                // Version arithmetic: "1.0.3" becomes 1.0.4, and "1.0" has Build -1 so it becomes
                // 1.0.0; a single-number string such as "2" makes new Version throw.
                var versionTokens = new Version(currentVersion);
                var newVersion = new Version(versionTokens.Major, versionTokens.Minor, versionTokens.Build + 1);

                string version = newVersion.ToString();

                await StoreEncryptionKey(externalApiCode, externalApiName, newAesPackage.RsaPublicKey, newAesPackage.RsaPrivateKey, version,
                    newAesPackage.EncryptedAesKey, newAesPackage.EncryptedAesIv);

                // SaveChangesAsync writes the staged insert, so a positive count means the new key
                // row was saved; the revocation was already executed by the raw UPDATE.
                int result = await _context.SaveChangesAsync();

                return result > 0;
            }

            return false;

        }

        public async Task<bool> UpdateAesKeyIVForRotation(string externalApiCode, string externalApiName, string rsaPublicKey, string rsaPrivateKey, string currentVersion)
        {
            // Keeps the caller's RSA pair and only produces a new AES key and IV package for it;
            // the version is bumped the same way as in DoPrivatePublicKeyRotation.
            AESClientPackage newAesPackage = _iRsaAesEncryptionHelper.PrepareAesClientPackage(rsaPublicKey, rsaPrivateKey);

            if (newAesPackage != null)
            {
                if (string.IsNullOrWhiteSpace(currentVersion))
                    currentVersion = "1.0.0";

                var versionTokens = new Version(currentVersion);
                var newVersion = new Version(versionTokens.Major, versionTokens.Minor, versionTokens.Build + 1);

                string version = newVersion.ToString();


                await UpdateEncryptionKey(externalApiCode, rsaPublicKey, rsaPrivateKey, version,
                    DateTime.UtcNow.AddMonths(_appSettings.EncryptionKeyExpires), true, newAesPackage.EncryptedAesKey, newAesPackage.EncryptedAesIv);

                int result = await _context.SaveChangesAsync();

                return result > 0;
            }

            return false;
        }

        /// <summary>
        /// Returns false for blank input, for text without a matching BEGIN/END pair, or for a body
        /// that is not valid Base64.
        /// </summary>
        public bool IsValidPem(string pem)
        {
            // Check if the string is not null or empty
            if (string.IsNullOrWhiteSpace(pem))
            {
                return false;
            }

            // Use a regex to check if the string is a valid PEM block
            var match = PemRegex.Match(pem);

            // The backreference \1 requires the END label to equal the BEGIN label, so BEGIN
            // PUBLIC KEY must close with END PUBLIC KEY; Singleline lets the body span lines.
            if (!match.Success)
                return false;

            try
            {
                // Attempt to decode the Base64 content
                var base64 = match.Groups[2].Value.Replace("\r", "").Replace("\n", "");
                // Only whether decoding succeeds matters: the decoded bytes are discarded, and a
                // FormatException means the body is not Base64.
                Convert.FromBase64String(base64);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // Regex to validate PEM format
        private static readonly Regex PemRegex = new Regex(@"-----BEGIN (.*)-----\s*(.*)\s*-----END \1-----", RegexOptions.Compiled | RegexOptions.Singleline);
    }
}
