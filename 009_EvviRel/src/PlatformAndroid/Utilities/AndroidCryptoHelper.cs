/*
 * Encrypts and decrypts byte arrays with AES-GCM without padding, using a key kept in the Android
 * key store under a fixed alias. The lazily created singleton generates that key on first
 * construction if the alias is absent, and each Encrypt or Decrypt call reloads the key store to
 * fetch it. Encrypt outputs the cipher's IV followed by the ciphertext. Decrypt expects that
 * layout, reading the first 12 bytes as the IV with a 128-bit tag length.
 */
using System.IO;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Java.Security;
using EvviRel.AppBase;

#nullable enable
namespace EvviRel.PlatformAndroid.Utilities 
{
	public class AndroidCryptoHelper : ICryptoHelper
	{
		private static AndroidCryptoHelper? instance = null;
		public static AndroidCryptoHelper Instance
        {
			get	{
				if (instance == null)
                {
					instance = new AndroidCryptoHelper();
				}
				return instance;
			}
        }	

		const string TRANSFORMATION = "AES/GCM/NoPadding";
        private AndroidCryptoHelper()
        {
			InitNewKey();
        }

		void InitNewKey()
        {
			keyStore = KeyStore.GetInstance(ANDROID_KEY_STORE);
			keyStore.Load(null);

			if (!keyStore.ContainsAlias(KEY_ALIAS))
			{
				KeyGenerator keyGenerator = KeyGenerator.GetInstance(Android.Security.Keystore.KeyProperties.KeyAlgorithmAes, ANDROID_KEY_STORE);

				var keyGenParameterSpec = new Android.Security.Keystore.KeyGenParameterSpec.Builder(KEY_ALIAS, Android.Security.Keystore.KeyStorePurpose.Encrypt | Android.Security.Keystore.KeyStorePurpose.Decrypt)
					.SetBlockModes(new string[] { Android.Security.Keystore.KeyProperties.BlockModeGcm })
					.SetEncryptionPaddings(new string[] { Android.Security.Keystore.KeyProperties.EncryptionPaddingNone })
					.SetRandomizedEncryptionRequired(true)
					.Build();
				
				keyGenerator.Init(keyGenParameterSpec);
				keyGenerator.GenerateKey();
			}
		}

		private IKey GetSecretKey()
		{
			keyStore = KeyStore.GetInstance(ANDROID_KEY_STORE);
			keyStore.Load(null);

			return keyStore.GetKey(KEY_ALIAS, null);
		}

		public byte[] Encrypt(byte[] source)
		{
			Cipher cipher = Cipher.GetInstance(TRANSFORMATION);
			cipher.Init(CipherMode.EncryptMode, GetSecretKey(), cipher.Parameters);

			byte[] iv = cipher.GetIV();
			byte[] encrypted;
			using (MemoryStream eos = new MemoryStream())
			{
				eos.Write(iv, 0, iv.Length);
				eos.Flush();
				using (CipherOutputStream cipherOutputStream = new CipherOutputStream(eos, cipher))
				{
					int ix = 0;
					int toProcess = source.Length;
					// Input is fed in 16384-byte chunks; for example, 40000 bytes go as 16384,
					// 16384 and 7232.
					int blocksize = 16384;
					while (toProcess > 0)
					{
						int process = (toProcess > blocksize) ? blocksize : toProcess;
						cipherOutputStream.Write(source, ix, process);
						ix += process;
						toProcess -= process;
					}
					cipherOutputStream.Flush();
					// Closing finishes the cipher and writes its last bytes into eos, so ToArray
					// must come after this block.
					cipherOutputStream.Close();
				}

				encrypted = eos.ToArray();
			}
			return encrypted;
		}

		public byte[] Decrypt(byte[] source)
		{
			Cipher cipher = Cipher.GetInstance(TRANSFORMATION);

			byte[] iv = new byte[12]; 
			byte[] encrypted;
			using (MemoryStream ems = new MemoryStream(source))
			{
				ems.Read(iv, 0, iv.Length);
				cipher.Init(CipherMode.DecryptMode, GetSecretKey(), new GCMParameterSpec(128, iv));

				using (CipherInputStream cipherInputStream = new CipherInputStream(ems, cipher))
				{
					// Puts the source stream right after the 12-byte IV, so the cipher stream
					// reads only ciphertext.
					ems.Position = 12;
					using (MemoryStream ms = new MemoryStream())
					{
						int s = 0;
						byte[] tmp = new byte[131072];
						// Read returns -1 at end of stream, which ends the loop.
						while ((s = cipherInputStream.Read(tmp)) >= 0)
						{
							ms.Write(tmp, 0, s);
						}
						encrypted = ms.ToArray();
					}
				}
			}
			return encrypted;
		}

		private static string ANDROID_KEY_STORE = "AndroidKeyStore";
		private static string KEY_ALIAS = "LObject";
		private KeyStore keyStore;
	}
}
