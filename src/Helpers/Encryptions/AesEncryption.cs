using System.Security.Cryptography;
using System.Text;

namespace RevenueDataExchange.WebApi.Helpers.Encryptions
{
    /// <summary>
    /// AES-256 CBC with PKCS7 padding. The key and IV are text whose UTF-8 bytes are the key
    /// (32 bytes) and the IV (16 bytes); cipher text is Base64.
    /// </summary>
    public class AesEncryption : IAesEncryption
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public (string Key, string Iv) GenerateKeyAndIv()
        {
            return (RandomNumberGenerator.GetString(Alphabet, 32), RandomNumberGenerator.GetString(Alphabet, 16));
        }

        public string EncryptString(string plainText, string key, string iv)
        {
            using var aes = Create(key, iv);
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(aes.EncryptCbc(plainBytes, aes.IV, PaddingMode.PKCS7));
        }

        public string DecryptString(string cipherText, string key, string iv)
        {
            using var aes = Create(key, iv);
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV, PaddingMode.PKCS7));
        }

        private static Aes Create(string key, string iv)
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            return aes;
        }
    }
}
