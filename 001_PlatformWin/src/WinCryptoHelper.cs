/*
 * Loads or creates one AES key in the Windows credential store when the lazy singleton is first
 * read, then encrypts and decrypts byte arrays with that key. Encrypt writes a fresh random IV and
 * the ciphertext into one array, and Decrypt reads the IV back from the front. Decrypt therefore
 * expects exactly what Encrypt produced.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using CredentialManagement;
using EvviRel.AppBase;

namespace Platform_Win
{
    /// <summary>
    /// AES-256 encryption with a key kept in the Windows credential store under a fixed target.
    /// The key is made on first use and reused after, so data encrypted earlier stays readable.
    /// Encrypt output is the 16-byte IV followed by the ciphertext.
    /// </summary>
    public class WinCryptoHelper : ICryptoHelper
    {
        /// <summary>
        /// Changing this target makes the helper create and store a new key, and data encrypted
        /// under the old key can then no longer be decrypted.
        /// </summary>
        private const string KEY_TARGET = "EvviRel.AppBase.CryptoHelper.Key";
        private static WinCryptoHelper instance;
        private readonly byte[] _key;

        /// <summary>
        /// The first read runs the constructor, which accesses the credential store and may write a
        /// new key to it.
        /// </summary>
        public static WinCryptoHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new WinCryptoHelper();
                return instance;
            }
        }

        private WinCryptoHelper()
        {
            var credential = new Credential { Target = KEY_TARGET, Type = CredentialType.Generic, PersistanceType = PersistanceType.LocalComputer };
            // A missing credential and an empty stored password both lead to a new key. A stored
            // value must be the key bytes in Base64.
            if (credential.Load() && !string.IsNullOrEmpty(credential.Password))
            {
                _key = Convert.FromBase64String(credential.Password);
                return;
            }
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.GenerateKey();
                _key = aes.Key;
            }
            // The key is stored as Base64 because the credential's password is a string.
            credential.Password = Convert.ToBase64String(_key);
            credential.Save();
        }

        public byte[] Encrypt(byte[] source)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                // Each call gets a new IV, so encrypting the same bytes twice gives different
                // output.
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        cs.Write(source, 0, source.Length);
                    return ms.ToArray();
                }
            }
        }

        public byte[] Decrypt(byte[] source)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var iv = new byte[16];
                // Input shorter than 16 bytes makes this copy throw. Everything after the first 16
                // bytes is the ciphertext.
                Array.Copy(source, iv, iv.Length);
                aes.IV = iv;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        cs.Write(source, iv.Length, source.Length - iv.Length);
                    return ms.ToArray();
                }
            }
        }
    }
}
