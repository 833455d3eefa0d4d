/*
 * Keeps no state: each method builds a new RSA object from the Base64 key text it receives, so
 * keys move between callers only as strings, which is how ApplicationEncryptionKey stores them.
 */
using System.Security.Cryptography;
using System.Text;

namespace RevenueDataExchange.WebApi.Helpers.Encryptions
{
    /// <summary>
    /// RSA 2048 with OAEP SHA-256. Keys are Base64 of PKCS#1 DER and cipher text is Base64, the
    /// formats that SampleEncrption reads.
    /// </summary>
    public class RsaEncryption : IRsaEncryption
    {
        public (string PublicKey, string PrivateKey) GenerateKeys()
        {
            using var rsa = RSA.Create(2048);
            // Both strings come from the same key object, so they always form a pair; the PKCS#1
            // private key also contains the public modulus and exponent.
            return (Convert.ToBase64String(rsa.ExportRSAPublicKey()), Convert.ToBase64String(rsa.ExportRSAPrivateKey()));
        }

        public string EncryptString(string plainText, string publicKey)
        {
            using var rsa = RSA.Create();
            rsa.ImportRSAPublicKey(Convert.FromBase64String(publicKey), out _);
            // With a 2048-bit key and OAEP SHA-256, the plain text can be at most 190 UTF-8 bytes
            // (256 − 2×32 − 2), which a 32-character AES key fits well within.
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(plainText), RSAEncryptionPadding.OaepSHA256));
        }

        public string DecryptString(string encryptedText, string privateKey)
        {
            using var rsa = RSA.Create();
            rsa.ImportRSAPrivateKey(Convert.FromBase64String(privateKey), out _);
            // A wrong key or damaged cipher text throws CryptographicException, and in
            // ServiceManager ForwardAsync returns that as an unsuccessful Response.
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encryptedText), RSAEncryptionPadding.OaepSHA256));
        }
    }
}
