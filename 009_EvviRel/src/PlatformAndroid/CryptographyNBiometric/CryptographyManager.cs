using System.Linq;
using System.Text;

using Javax.Crypto;
using Java.Security;
using Android.Security.Keystore;
using Java.Security.Spec;
using Javax.Crypto.Spec;
using Java.Nio;

using Android.Hardware.Biometrics;


namespace EvviRel.PlatformAndroid.CryptographyNBiometric
{
    /// <summary>
    /// Keeps an AES-256 GCM key in the Android Keystore that can only be used after user
    /// authentication, and encrypts or decrypts UTF-8 strings with ciphers made for that key.
    /// </summary>
    public class CryptographyManager
    {
        private static readonly string SecretKeyName = "$(APP).biometric.key";

        // Setup encryption
        private static readonly string ANDROID_KEYSTORE = "AndroidKeyStore";
        private static readonly string KEY_ALGORITHM = KeyProperties.KeyAlgorithmAes;
        private static readonly string BLOCK_MODE = KeyProperties.BlockModeGcm;
        private static readonly string ENCRYPTION_PADDING = KeyProperties.EncryptionPaddingNone;
        private static readonly string TRANSFORMATION = KEY_ALGORITHM + "/" + BLOCK_MODE + "/" + ENCRYPTION_PADDING;

        /**
        * The Cipher created with [getInitializedCipherForEncryption] is used for encryption only. Once 
        * data has been encrypted, call [encryptData] with the ciphertext and the initialization vector 
        * required for decrypting the data.
        * @param keyName the key name to init the cipher. for protected set of data this would be replaced by
        * user id. for additional protection we may have a list of private key for a user. The key name should
        * be `SecretKeyName`
        */
        public Cipher GetInitializedCipherForEncryption(string keyName)
        {
            // The cipher is returned without being used; the key demands user authentication, so
            // it is meant to be unlocked through the biometric prompt before DoFinal.
            var cipher = newCipher();

            var key = getOrCreateSecretKey(keyName);

            // No IV is passed, so in encrypt mode the keystore creates a fresh random one;
            // EncryptData reads it back and stores it with the ciphertext.
            cipher.Init(CipherMode.EncryptMode, key);

            return cipher;
        }

        /**
        * The Cipher created with [getInitializedCipherForDecryption] is used for decryption only.
        */
        public Cipher GetInitializedCipherForDecryption(string keyName, byte[] initializationVector)
        {
            var cipher = newCipher();

            var key = getOrCreateSecretKey(keyName);

            // The IV must be the one saved at encryption time. A 128-bit tag length matches the
            // GCM default, so a changed ciphertext makes DoFinal throw.
            cipher.Init(CipherMode.DecryptMode, key, new GCMParameterSpec(128, initializationVector));
            return cipher;
        }

        /**
        * To be called with the successful result cipher from the [BiometricPrompt.authenticate] 
        * method. 
        */
        public EvviRel.AppBase.Biometric.EncryptedData EncryptData(string plaintext, Cipher cipher)
        {
            byte[] bPlaintext = System.Text.Encoding.UTF8.GetBytes(plaintext);

            var ciphertext = cipher.DoFinal(bPlaintext);
            // The IV is kept with the ciphertext because decryption cannot work without it.
            return new EvviRel.AppBase.Biometric.EncryptedData(ciphertext, cipher.GetIV());
        }

        /**
        * To be called with the successful result cipher from the [BiometricPrompt.authenticate] 
        * method.
        * @return The decrypted data as a string.
        */
        public string DecryptData(byte[] ciphertext, Cipher cipher)
        {
            // Throws when the tag check fails, for example with a wrong IV, a wrong key or altered
            // data.
            byte[] plaintext = cipher.DoFinal(ciphertext);
            return Encoding.UTF8.GetString(plaintext);
        }

        /**
         * Creates a Cipher instance for AES encryption
         * @return Cipher
         */
        private Cipher newCipher()
        {
            // AES/GCM/NoPadding: GCM works as a stream mode, so no padding is needed.
            return Cipher.GetInstance(TRANSFORMATION);   
        }

        private IKey getOrCreateSecretKey(string keyName)
        {
            // If Secretkey was previously created for that keyName, then grab and return it.
            var keyStore = KeyStore.GetInstance("AndroidKeyStore");
            // Loading with null is how the Android Keystore is opened; it takes no stream or
            // password.
            keyStore.Load(null);
            
            var storedKey = keyStore.GetKey(keyName, null);
            // An existing key is reused as it is, so changes to the settings below apply only to
            // newly created keys.
            if (storedKey != null) return storedKey;

            // if you reach here, then a new SecretKey must be generated for that keyName
            var paramsBuilder = new KeyGenParameterSpec.Builder(
                keyName,
                KeyStorePurpose.Decrypt | KeyStorePurpose.Encrypt
            );

            paramsBuilder.SetBlockModes(BLOCK_MODE);
            paramsBuilder.SetEncryptionPaddings(ENCRYPTION_PADDING);
            paramsBuilder.SetKeySize(256);
            // Each use of the key then needs the user to authenticate, which is why ciphers must
            // go through the biometric prompt.
            paramsBuilder.SetUserAuthenticationRequired(true);

            var paramSpec = paramsBuilder.Build();

            var keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
            keyGenerator.Init(paramSpec);

            return keyGenerator.GenerateKey();
        }

        /**
        * Similar to [CryptographyManager.getOrCreateSecretKey] but this doesn't generate a secret
        * if the key for the KeyName doesn't exist.
        */
        public bool KeyAlreadyCreated(string keyName)
        {
            // Only checks whether the key exists and never creates it, so it can be called before
            // enrolment.
            KeyStore keyStore = KeyStore.GetInstance("AndroidKeyStore");
            keyStore.Load(null);
            IKey keystorekey = keyStore.GetKey(keyName, null);
            
            return keystorekey != null;
        }
    }
}
