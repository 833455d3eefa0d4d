/*
 * Declares the contract for symmetric AES key/IV generation and string encryption with
 * string-encoded keys.
 */
namespace RevenueDataExchange.WebApi.Helpers.Encryptions
{
    public interface IAesEncryption 
    {
        (string Key, string Iv) GenerateKeyAndIv();
        string EncryptString(string plainText, string key, string iv);
        string DecryptString(string cipherText, string key, string iv);
    }

}
