/*
 * Provides RSA and AES encryption helpers and two self-contained hybrid encryption demonstrations.
 * RsaEncryptionHelper is the injectable path: it delegates to IRsaEncryption and IAesEncryption,
 * turns a fresh AES key and IV into an RSA-encrypted package, and logs and rewraps failures.
 * HybridEncryptionExample runs an in-memory round trip in which AES encrypts the data and RSA with
 * XML keys encrypts only the AES key. SampleEncrption takes an AES key and IV that were
 * RSA-encrypted elsewhere, recovers them with a Base64 private key, then encrypts and decrypts a
 * fixed JSON sample and prints each stage.
 */
using Microsoft.Extensions.Logging;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Interface;
using System.Security.Cryptography;

namespace RevenueDataExchange.WebApi.Helpers
{

    /// <summary>
    /// Keeps the whole hybrid round trip in private static methods, so the key material lives only
    /// in local variables inside tester.
    /// </summary>
    public class HybridEncryptionExample
    {
        /// <summary>
        /// Runs key generation, AES encryption, RSA wrapping of the AES key, unwrapping and AES
        /// decryption in that order, printing the decrypted text; any exception is printed rather
        /// than rethrown.
        /// </summary>
        private static void tester()
        {
            try
            {
                // Sample data to encrypt
                string originalData = "This is a secret message that needs to be encrypted!";
                Console.WriteLine($"Original Data: {originalData}");

                // Generate RSA key pair
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
                {
                    // ToXmlString(false) exports only modulus and exponent, while
                    // ToXmlString(true) also includes the private parameters, so only the second
                    // can be used for decryption.
                    string publicKey = rsa.ToXmlString(false); // Public key for encryption
                    string privateKey = rsa.ToXmlString(true); // Private key for decryption

                    // Step 1: Encrypt data using AES
                    byte[] encryptedData;
                    byte[] encryptedAesKey;
                    byte[] aesIv;

                    // Aes.Create supplies a random key and IV, which are read back before the
                    // instance is disposed at the end of this block.
                    using (Aes aes = Aes.Create())
                    {
                        encryptedData = EncryptDataWithAes(originalData, aes.Key, aes.IV);
                        // The IV is kept unencrypted, because only the key goes through RSA;
                        // decryption needs this same IV.
                        aesIv = aes.IV;

                        // Encrypt AES key using RSA Public Key
                        encryptedAesKey = EncryptAesKeyWithRsa(aes.Key, publicKey);
                    }

                    // Step 2: Decrypt AES key using RSA Private Key
                    byte[] decryptedAesKey = DecryptAesKeyWithRsa(encryptedAesKey, privateKey);

                    // Step 3: Decrypt data using AES
                    string decryptedData = DecryptDataWithAes(encryptedData, decryptedAesKey, aesIv);

                    Console.WriteLine($"Decrypted Data: {decryptedData}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of data in a single TransformFinalBlock call, which also
        /// appends the block padding (PKCS7 under the Aes defaults).
        /// </summary>
        private static byte[] EncryptDataWithAes(string data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
           {
                aes.Key = key;
                aes.IV = iv;

                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
                    return encryptor.TransformFinalBlock(dataBytes, 0, dataBytes.Length);
                }
            }
        }

        /// <summary>
        /// Loads the public key from XML and encrypts the raw AES key bytes with OAEP; RSA can only
        /// encrypt a few hundred bytes, which is why it wraps the key rather than the data.
        /// </summary>
        private static byte[] EncryptAesKeyWithRsa(byte[] aesKey, string publicKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                return rsa.Encrypt(aesKey, true); // OAEP padding for better security
            }
        }

        /// <summary>
        /// Needs the XML form that includes private parameters; loading a public-only XML key makes
        /// Decrypt fail.
        /// </summary>
        private static byte[] DecryptAesKeyWithRsa(byte[] encryptedAesKey, string privateKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKey);
                return rsa.Decrypt(encryptedAesKey, true); // OAEP padding
            }
        }

        /// <summary>
        /// Reverses EncryptDataWithAes with the same key and IV and decodes the result as UTF-8; a
        /// wrong key typically fails while padding is removed.
        /// </summary>
        private static string DecryptDataWithAes(byte[] encryptedData, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv; // Use the same IV used for encryption

                using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                {
                    return System.Text.Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length));
                }
            }
        }
    }


    /// <summary>
    /// Serves both helper interfaces from one object; the two GenerateRsaKeyPair versions differ
    /// only in tuple order.
    /// </summary>
    public class RsaEncryptionHelper : IRsaEncryptionHelper, Interface.Encryptions.IRsaAesEncryptionHelper
    {
        private readonly IRsaEncryption _rsaEncryption;
        private readonly IAesEncryption _aesEncryption;
        /// <summary>
        /// The logger is typed to RsaEncryption; failures in this class are logged under that
        /// category.
        /// </summary>
        private readonly ILogger<RsaEncryption> _logger;

        public RsaEncryptionHelper(IRsaEncryption rsaEncryption, IAesEncryption aesEncryption,  ILogger<RsaEncryption> logger)
        {
            _rsaEncryption = rsaEncryption;
            _aesEncryption = aesEncryption;
            _logger = logger;
        }

        /// <summary>
        /// Passes through IRsaEncryption's (PublicKey, PrivateKey) order unchanged for
        /// IRsaEncryptionHelper callers.
        /// </summary>
        public (string PublicKey, string PrivateKey) GenerateRsaKeyPair()
        {
            return _rsaEncryption.GenerateKeys();
        }

        private (string Key, string Iv) GenerateKeyAndIv()
        {
            return _aesEncryption.GenerateKeyAndIv();
        }

        (string PrivateKey, string PublicKey) Interface.Encryptions.IRsaAesEncryptionHelper.GenerateRsaKeyPair()
        {
            // Swaps the elements so that callers of IRsaAesEncryptionHelper, whose tuple is
            // (PrivateKey, PublicKey), receive the private key first.
            var (publicKey, privateKey) = _rsaEncryption.GenerateKeys();
            return (privateKey, publicKey);
        }

        (string Key, string IV) Interface.Encryptions.IRsaAesEncryptionHelper.GenerateNewAesKeyAndIv()
        {
            // Exposes the private AES generator through the explicit interface member.
            return GenerateKeyAndIv();
        }
        /// <summary>
        /// Returns the AES key and IV only in RSA-encrypted form together with both RSA keys; the
        /// plain AES values are not kept, so they can be recovered only by decrypting with the
        /// private key. On any failure it logs and returns null, so callers must check for null.
        /// </summary>
        public AESClientPackage PrepareAesClientPackage(string publicKey, string privateKey)
        {
            try
            {
                // A new AES key and IV are generated on every call, so each package has its own
                // symmetric key.
                var (aesKey, aesIv) = GenerateKeyAndIv();

                AESClientPackage package = new AESClientPackage
                {
                    EncryptedAesKey = _rsaEncryption.EncryptString(aesKey, publicKey),
                    EncryptedAesIv =_rsaEncryption.EncryptString(aesIv, publicKey),
                    RsaPrivateKey = privateKey,
                    RsaPublicKey = publicKey
                };
                 return package;
            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Error preparing AES client package");

                // Unlike the encrypt and decrypt wrappers below, this method signals failure with
                // null instead of throwing.
                return null;
            }

        }
        
        public string DecryptWithRsa(string encryptedText, string privateKey)
        {
            try
            {
                return _rsaEncryption.DecryptString(encryptedText, privateKey);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RSA Decryption failed");
                // Each wrapper logs the original exception and rethrows it inside a
                // CryptographicException, so callers can catch that type for any underlying
                // failure (format, key or padding).
                throw new CryptographicException("RSA Decryption failed", ex);
            }
        }

        /// <summary>
        /// The meaning of the key and IV strings is set by IAesEncryption; this method only adds
        /// logging and exception wrapping.
        /// </summary>
        public string DecryptWithAes(string encryptedText, string aesKey, string aesIv)
        {
            try
            {
                return _aesEncryption.DecryptString(encryptedText, aesKey, aesIv);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "AES Decryption failed");
                throw new CryptographicException("AES Decryption failed", ex);
            }
        }

        /// <summary>
        /// RSA input size is bounded by key size and padding, so long plaintext is expected to fail
        /// here and surface as a CryptographicException.
        /// </summary>
        public string EncryptWithRsa(string plainText, string publicKey)
        {
            try
            {
                return _rsaEncryption.EncryptString(plainText, publicKey);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RSA Encryption failed");
                throw new CryptographicException("RSA Encryption failed", ex);
            }
        }

        /// <summary>
        /// Same wrapping pattern as DecryptWithAes, using IAesEncryption.EncryptString.
        /// </summary>
        public string EncryptWithAes(string plainText, string aesKey, string aesIv)
        {
            try
            {
                return _aesEncryption.EncryptString(plainText, aesKey, aesIv);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "AES Encryption failed");
                throw new CryptographicException("AES Encryption failed", ex);
            }
        }
    }

    /// <summary>
    /// Does all its work in the constructor: RSA-decrypts the key and IV, then round-trips a fixed
    /// payload through AES and prints each stage.
    /// </summary>
    public class SampleEncrption
    {

        public SampleEncrption(string encryptedAESKey,string encryptedAESIv, string privateKey)
        {
            EncryptDecrypt encryptDecrypt = new EncryptDecrypt();

            // Fixed JSON payload that serves only as round-trip input.
            string plainText = "{\"collectionReportCount\":1,\"collectionReports\":[{\"agencyCode\":\"100080021110000\",\"agencyName\":\"BOARD OF INTERNAL REVENUE\",\"amountPaid\":10000.0,\"assessmentNo\":\"0095000051281_100080021111062\",\"bankCode\":\"214\",\"bankName\":\"First City Monument Bank\",\"branchCode\":\"POS\",\"branchName\":\"POS\",\"channelCode\":\"POS\",\"chequeBankCode\":\"N/A\",\"chequeBankName\":\"N/A\",\"chequeNumber\":\"N/A\",\"controlNumber\":\"N/A\",\"currencyCode\":\"string\",\"depositSlipNumber\":\"N/A\",\"icmaReceipt\":\"string\",\"isReversed\":false,\"payerAddress\":\"12, Sample Street, Example Town\",\"payerName\":\"Jane Sample Doe\",\"payerUtin\":\"string\",\"paymentDate\":\"2024-10-31T17:24:40\",\"paymentMethodCode\":\"01\",\"paymentMethodName\":\"POS\",\"paymentPeriod\":\"XPCO\",\"paymentRefNumber\":\"0095000051281_6723AF2E14221241\",\"paymentValueStatusCode\":\"00\",\"platformCode\":\"string\",\"postedBy\":\"Jane Sample Doe\",\"providerCode\":\"XPSL\",\"receiptDate\":\"2024-10-31T17:24:40\",\"receiptNo\":\"201361381752_2232VO72\",\"revenueCode\":\"100080021111062\",\"revenueName\":\"Direct assessment\",\"reversalID\":\"\",\"telephoneNumber\":\"5550100200\",\"transactionReference\":\"201361381752\",\"valueDate\":\"2024-10-31T17:24:40\",\"valueStatus\":\"Cleared\"}],\"merchantCode\":\"OYSS\"}";
            Console.WriteLine($"Plain: {plainText}");

            // Both arguments must be Base64, or FromBase64String throws a FormatException before
            // any decryption runs.
            byte[] encryptedAESKeyBytes = Convert.FromBase64String(encryptedAESKey);
            byte[] encryptedAESIvBytes = Convert.FromBase64String(encryptedAESIv);
            // The decrypted bytes are used directly as the AES key and IV, so the encrypted values
            // must hold raw bytes of valid lengths (16, 24 or 32 for the key and 16 for the IV).
            byte[] decryptedKeyBytes = encryptDecrypt.DecryptWithRsa(encryptedAESKeyBytes, privateKey);
            byte[] decryptedIVBytes = encryptDecrypt.DecryptWithRsa(encryptedAESIvBytes, privateKey);

            // Encrypting and then decrypting with the same recovered key and IV should print the
            // original text, which confirms the recovered values.
            string encryptedText = encryptDecrypt.EncryptWithAes(plainText, decryptedKeyBytes, decryptedIVBytes);
            Console.WriteLine($"Encrypted: {encryptedText}");

            string decryptedText = encryptDecrypt.DecryptWithAes(encryptedText, decryptedKeyBytes, decryptedIVBytes);
            Console.WriteLine($"Decrypted: {decryptedText}");
        }

        /// <summary>
        /// Uses stream-based AES with Base64 text on the outside and RSA.Create with a Base64
        /// PKCS#1 private key and OAEP SHA-256 padding.
        /// </summary>
        public class EncryptDecrypt
        {
            public string EncryptWithAes(string plainText, byte[] key, byte[] iv)
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    // Create an encryptor to perform the stream transform.
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption.
                    using (var msEncrypt = new System.IO.MemoryStream())
                    {
                        // The writer and crypto stream must be closed before ToArray, since
                        // closing the CryptoStream writes the final padded block;
                        // MemoryStream.ToArray still works after the stream is closed.
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new System.IO.StreamWriter(csEncrypt))
                        {
                            // Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }

                        var encrypted = msEncrypt.ToArray();
                        return Convert.ToBase64String(encrypted);
                    }
                }
            }

            /// <summary>
            /// Mirrors EncryptWithAes: Base64 decode, then decrypt through a CryptoStream, reading
            /// text with StreamReader's default UTF-8 handling.
            /// </summary>
            public string DecryptWithAes(string cipherText, byte[] key, byte[] iv)
            {
                // Invalid Base64 throws a FormatException here, before the AES objects are
                // created.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = key;
                    aesAlg.IV = iv;

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption.
                    using (var msDecrypt = new System.IO.MemoryStream(cipherBytes))
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    using (var srDecrypt = new System.IO.StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypt stream.
                        var plainText = srDecrypt.ReadToEnd();
                        return plainText;
                    }
                }
            }

            public byte[] DecryptWithRsa(byte[] encryptedData, string privateKey)
            {
                try
                {
                    // Any failure while importing the key or decrypting is rethrown as a single
                    // CryptographicException.
                    using (var rsa = RSA.Create())
                    {
                        // ImportRSAPrivateKey expects PKCS#1 RSAPrivateKey DER bytes; the count of
                        // bytes read is discarded.
                        rsa.ImportRSAPrivateKey(source: Convert.FromBase64String(privateKey), out _);

                        // Decrypt the data
                        return rsa.Decrypt(encryptedData, RSAEncryptionPadding.OaepSHA256);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps the original exception so the cause stays in InnerException.
                    throw new CryptographicException("Decryption failed", ex);
                }
            }
        }
    }

}
