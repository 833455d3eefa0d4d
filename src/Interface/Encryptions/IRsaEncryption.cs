/*
 * Contract for making an RSA key pair and encrypting with the public key or decrypting with the
 * private key, all as strings.
 */
using System.Security.Cryptography;

namespace RevenueDataExchange.WebApi.Interface.Encryptions
{
    public interface IRsaEncryption
    {
        (string PublicKey, string PrivateKey) GenerateKeys();
        string EncryptString(string plainText, string publicKey);
        string DecryptString(string encryptedText, string privateKey);
    }  
}
