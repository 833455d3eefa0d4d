/*
 * Declares the contract for RSA key pair generation and string encryption with string-encoded
 * keys.
 */
namespace RevenueDataExchange.WebApi.Helpers.Encryptions
{
    public interface IRsaEncryption 
    {
        (string PublicKey, string PrivateKey) GenerateKeys();
        string EncryptString(string plainText, string publicKey);
        string DecryptString(string encryptedText, string privateKey);
    }
}
