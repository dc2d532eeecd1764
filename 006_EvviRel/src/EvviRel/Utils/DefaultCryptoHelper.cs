/*
 * Encrypts and decrypts byte arrays with AES, using a key derived by Rfc2898DeriveBytes from a
 * fixed passphrase, and shares one instance lazily. Encrypt uses a fresh IV on each call and
 * writes it in front of the ciphertext. Decrypt reads that leading block back as the IV and
 * decrypts the rest. The output is therefore 16 IV bytes followed by padded ciphertext, and only
 * this class's Decrypt reads that layout. Both paths derive the key again on every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using EvviRel.AppBase;

namespace EvviRel.Utils
{
    public class DefaultCryptoHelper : ICryptoHelper
    {
        private static DefaultCryptoHelper? Instance_ = null;
        /// <summary>
        /// Both Encrypt and Decrypt use this passphrase, so changing it makes all data encrypted
        /// earlier impossible to decrypt.
        /// </summary>
        private static string type = "HW$4Y?&PbEK?9%r5";

        public static DefaultCryptoHelper Instance =>
            (Instance_ = Instance_ == null ? new DefaultCryptoHelper() : Instance_);

        /// <summary>
        /// The same inputs always produce the same key bytes, which is how Encrypt and Decrypt
        /// agree on a key without ever storing it.
        /// </summary>
        private byte[] DeriveKeyFromPassword(string _password, int numBytesRequired = 32)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            int iterations = 300; // Recommendation is >= 1000.
            var key = new Rfc2898DeriveBytes(_password, salt, iterations);
            return key.GetBytes(numBytesRequired); // Derive a 256-bit key (32 bytes)
        }

        public byte[] Encrypt(byte[] source)
        {
            using (var aes = Aes.Create())
            {
                // Aes.Create fills IV with random bytes, so encrypting the same data twice gives
                // different output. Only the key and the IV are taken from this object.
                aes.Key = DeriveKeyFromPassword(type);
                return Encrypt(source, aes.Key, aes.IV);
            }
        }

        private static byte[] Encrypt(byte[] source, byte[] Key, byte[] IV)
        {
            // Empty input is rejected as well as null; in both cases the exception names
            // "plainText".
            if (source == null || source.Length == 0)
            {
                throw new ArgumentNullException("plainText");
            }

            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }

            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException("IV");
            }

            byte[] encrypted;
            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                using (var msEncrypt = new MemoryStream())
                {
                    // The IV is written unencrypted ahead of the ciphertext so that Decrypt can
                    // recover it.
                    msEncrypt.Write(IV, 0, IV.Length);
                    msEncrypt.Flush();

                    using (var encryptor = aesAlg.CreateEncryptor())
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(source, 0, source.Length);
                    }

                    // This runs after the CryptoStream has been disposed, because disposing it
                    // writes the final padded block. For example, 20 input bytes give 16 IV bytes
                    // plus 32 ciphertext bytes, 48 in total.
                    encrypted = msEncrypt.ToArray();
                }
            }

            return encrypted;
        }

        public byte[] Decrypt(byte[] encryptedValue)
        {
            return Decrypt(encryptedValue, DeriveKeyFromPassword(type));
        }

        private byte[] Decrypt(byte[] cipherText, byte[] Key)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }

            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }

            MemoryStream outputStream = new MemoryStream();
            int readbytes = 0;
            byte[] buffer = new byte[1024];


            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;

                var inputStream = new MemoryStream(cipherText);

                // AES uses a 128-bit block, so the first 16 bytes of cipherText are read as the
                // IV.
                var iv = new byte[aesAlg.BlockSize / 8];
                inputStream.Read(iv, 0, iv.Length);
                if (iv == null || iv.Length <= 0)
                {
                    throw new ArgumentNullException("iv");
                }

                aesAlg.IV = iv;
                using (var decryptor = aesAlg.CreateDecryptor())
                using (var csDecrypt = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                {
                    // Copies the plaintext out in chunks of 1024 bytes until the stream ends. A
                    // wrong key or altered data usually surfaces here as a CryptographicException
                    // from the padding check.
                    while ((readbytes = csDecrypt.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outputStream.Write(buffer, 0, readbytes);
                    }
                }
            }

            return outputStream.ToArray();
        }
    }
}
