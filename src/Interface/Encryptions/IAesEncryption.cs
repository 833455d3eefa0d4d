/*
 * Contract for making an AES key and IV as strings and encrypting or decrypting text with them.
 */
using System.Security.Cryptography;

namespace RevenueDataExchange.WebApi.Interface.Encryptions
{
    public interface IAesEncryption
    {
        (string Key, string IV) GenerateKeyAndIv();
        string EncryptString(string plainText, string key, string iv);
        string DecryptString(string cipherText, string key, string iv);
    }
}
