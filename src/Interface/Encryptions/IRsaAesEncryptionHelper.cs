/*
 * Contract combining RSA and AES string helpers: making an RSA key pair and an AES key and IV,
 * encrypting and decrypting text with each, and building an AESClientPackage from both RSA keys.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Model;
using System.Diagnostics.SymbolStore;
using System.Net.Http;
using System.Security.Cryptography;

namespace RevenueDataExchange.WebApi.Interface.Encryptions
{
    public interface IRsaAesEncryptionHelper
    {
        (string PrivateKey, string PublicKey) GenerateRsaKeyPair();
        (string Key, string IV) GenerateNewAesKeyAndIv();
        string EncryptWithRsa(string plainText, string publicKey);
        string DecryptWithRsa(string encryptedText, string privateKey);
        AESClientPackage PrepareAesClientPackage(string publicKey, string privateKey);
        string EncryptWithAes(string plainText, string aesKey, string aesIv);
        string DecryptWithAes(string encryptedText, string aesKey, string aesIv);
    }
}
