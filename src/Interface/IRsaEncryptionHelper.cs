/*
 * Defines the RSA/AES helper contract: key pair generation with the public key first, packaging an
 * RSA-encrypted AES key and IV, and string-level encryption and decryption for each algorithm.
 */
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;

namespace RevenueDataExchange.WebApi.Interface
{
    public interface IRsaEncryptionHelper
    {
        (string PublicKey, string PrivateKey) GenerateRsaKeyPair();
        /// <summary>
        /// The implementation returns null on failure instead of throwing.
        /// </summary>
        AESClientPackage PrepareAesClientPackage(string publicKey, string privateKey);
        string DecryptWithRsa(string encryptedText, string privateKey);
        string DecryptWithAes(string encryptedText, string aesKey, string aesIv);
        string EncryptWithRsa(string plainText, string publicKey);
        string EncryptWithAes(string plainText, string aesKey, string aesIv);
    }
}
