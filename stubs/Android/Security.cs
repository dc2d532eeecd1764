// Stand-in (see Android.cs): Java.Security, Javax.Crypto, Javax.Net.Ssl, Android.Security and
// Xamarin.Android.Net, as far as 009 calls them. The Android keystore is a device store: here it is an
// in-memory store of this process, and Cipher does AES/GCM/NoPadding with a key made in it.
namespace Java.Security
{
	using System;
	using System.Collections.Generic;
	using Android.Runtime;

	public class GeneralSecurityException : Java.Lang.Exception
	{
		public GeneralSecurityException() { }
		public GeneralSecurityException(string message) : base(message) { }
	}

	public class KeyStoreException : GeneralSecurityException
	{
		public KeyStoreException(string message) : base(message) { }
	}

	public class NoSuchAlgorithmException : GeneralSecurityException
	{
		public NoSuchAlgorithmException(string message) : base(message) { }
	}

	public interface IKey : IJavaObject
	{
		string Algorithm { get; }
		byte[] GetEncoded();
	}

	public interface IPrivateKey : IKey { }
	public interface IPublicKey : IKey { }
	public interface IPrincipal : IJavaObject { string Name { get; } }

	public class KeyStore : Java.Lang.Object
	{
		// The keys of every store of one type, kept for the life of the process.
		static readonly Dictionary<string, Dictionary<string, IKey>> stores = new Dictionary<string, Dictionary<string, IKey>>();
		readonly Dictionary<string, IKey> entries;

		KeyStore(string type)
		{
			lock (stores)
			{
				if (!stores.TryGetValue(type, out entries))
					stores[type] = entries = new Dictionary<string, IKey>();
			}
			Type = type;
		}

		public string Type { get; }
		public static string DefaultType => "BKS";
		public static KeyStore GetInstance(string type) => new KeyStore(type);
		public void Load(LoadStoreParameter param) { }
		public void Load(System.IO.Stream stream, char[] password) { }
		public Java.Util.IEnumeration Aliases() { lock (entries) return new Java.Util.Enumeration(new List<string>(entries.Keys)); }
		public bool ContainsAlias(string alias) { lock (entries) return entries.ContainsKey(alias); }
		public IKey GetKey(string alias, char[] password) { lock (entries) return entries.TryGetValue(alias, out var k) ? k : null; }
		public void DeleteEntry(string alias) { lock (entries) entries.Remove(alias); }
		readonly Dictionary<string, Cert.Certificate> certificates = new Dictionary<string, Cert.Certificate>();
		public void SetCertificateEntry(string alias, Cert.Certificate cert) { lock (certificates) certificates[alias] = cert; }
		public Cert.Certificate GetCertificate(string alias) { lock (certificates) return certificates.TryGetValue(alias, out var c) ? c : null; }
		public int Size() { lock (entries) return entries.Count; }
		internal static void Put(string type, string alias, IKey key)
		{
			var store = GetInstance(type);
			lock (store.entries) store.entries[alias] = key;
		}

		public interface ILoadStoreParameter : IJavaObject { }
		public class LoadStoreParameter : Java.Lang.Object, ILoadStoreParameter { }
	}

	public class SecureRandom : Java.Lang.Object
	{
		readonly System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();
		public void NextBytes(byte[] bytes) => rng.GetBytes(bytes);
	}
}

namespace Java.Security.Spec
{
	public interface IAlgorithmParameterSpec : Android.Runtime.IJavaObject { }
}

namespace Java.Security.Cert
{
	using System;

	public abstract class Certificate : Java.Lang.Object
	{
		public abstract byte[] GetEncoded();
		public virtual string Type => "X.509";
	}

	public class X509Certificate : Certificate
	{
		internal readonly System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
		public X509Certificate(byte[] data) { cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(data); }
		public override byte[] GetEncoded() => cert.RawData;
		public virtual Java.Security.IPrincipal SubjectDN => new Principal(cert.Subject);
		public virtual Java.Security.IPrincipal IssuerDN => new Principal(cert.Issuer);
		public virtual Java.Util.Date NotAfter => new Java.Util.Date(cert.NotAfter);
		public virtual Java.Util.Date NotBefore => new Java.Util.Date(cert.NotBefore);
		/// <summary>
		/// Validity is judged against the local clock, and a certificate that is out of range gets
		/// a plain CertificateException. The Java class throws CertificateExpiredException or
		/// CertificateNotYetValidException instead.
		/// </summary>
		public virtual void CheckValidity()
		{
			if (DateTime.Now > cert.NotAfter || DateTime.Now < cert.NotBefore)
				throw new CertificateException("Certificate is not valid now");
		}

		sealed class Principal : Java.Lang.Object, Java.Security.IPrincipal
		{
			public Principal(string name) { Name = name; }
			public string Name { get; }
			public override string ToString() => Name;
		}
	}

	public class CertificateException : Java.Security.GeneralSecurityException
	{
		public CertificateException() { }
		public CertificateException(string message) : base(message) { }
	}

	public class CertificateFactory : Java.Lang.Object
	{
		/// <summary>
		/// The type argument is ignored here, and the result always parses X.509. Java throws
		/// CertificateException for a type it does not know.
		/// </summary>
		public static CertificateFactory GetInstance(string type) => new CertificateFactory();
		public Certificate GenerateCertificate(System.IO.Stream inStream)
		{
			var ms = new System.IO.MemoryStream();
			inStream.CopyTo(ms);
			return new X509Certificate(ms.ToArray());
		}
	}
}

namespace Java.Util
{
	public interface IEnumeration : Android.Runtime.IJavaObject
	{
		bool HasMoreElements { get; }
		Java.Lang.Object NextElement();
	}

	public sealed class Enumeration : Java.Lang.Object, IEnumeration
	{
		readonly System.Collections.Generic.IList<string> items;
		int index;
		public Enumeration(System.Collections.Generic.IList<string> items) { this.items = items; }
		public bool HasMoreElements => index < items.Count;
		/// <summary>
		/// Reading past the end throws the .NET index exception here. Java throws
		/// NoSuchElementException.
		/// </summary>
		public Java.Lang.Object NextElement() => new Java.Lang.String(items[index++]);
	}

	public class Date : Java.Lang.Object
	{
		public Date() : this(System.DateTime.Now) { }
		public Date(System.DateTime time) { Time = new System.DateTimeOffset(time).ToUnixTimeMilliseconds(); }
		public Date(long time) { Time = time; }
		public long Time { get; set; }
	}
}

namespace Javax.Crypto
{
	using System;
	using System.IO;
	using Java.Security;
	using Java.Security.Spec;

	public enum CipherMode { EncryptMode = 1, DecryptMode = 2, WrapMode = 3, UnwrapMode = 4 }

	public interface ISecretKey : IKey { }

	public class AEADBadTagException : GeneralSecurityException
	{
		public AEADBadTagException(string message) : base(message) { }
	}

	internal sealed class SecretKey : Java.Lang.Object, ISecretKey
	{
		readonly byte[] key;
		public SecretKey(byte[] key, string algorithm) { this.key = key; Algorithm = algorithm; }
		public string Algorithm { get; }
		public byte[] GetEncoded() => (byte[])key.Clone();
	}

	public class KeyGenerator : Java.Lang.Object
	{
		readonly string algorithm;
		readonly string provider;
		Android.Security.Keystore.KeyGenParameterSpec spec;
		int keySize = 256;

		KeyGenerator(string algorithm, string provider) { this.algorithm = algorithm; this.provider = provider; }
		/// <summary>
		/// Any algorithm name is accepted here, where Java throws NoSuchAlgorithmException for an
		/// unknown one. A spec that is not a KeyGenParameterSpec is silently dropped by Init.
		/// </summary>
		public static KeyGenerator GetInstance(string algorithm) => new KeyGenerator(algorithm, null);
		public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator(algorithm, provider);
		public void Init(IAlgorithmParameterSpec @params)
		{
			spec = @params as Android.Security.Keystore.KeyGenParameterSpec;
			if (spec != null && spec.KeySize > 0) keySize = spec.KeySize;
		}
		public void Init(int keysize) => keySize = keysize;
		public ISecretKey GenerateKey()
		{
			var bytes = new byte[keySize / 8];
			new SecureRandom().NextBytes(bytes);
			// A key made through the keystore provider still returns its raw bytes from GetEncoded
			// here. Android keystore keys return null because their material never leaves the
			// device store.
			var key = new SecretKey(bytes, algorithm);
			if (provider != null && spec != null)
				KeyStore.Put(provider, spec.KeystoreAlias, key);
			return key;
		}
	}

	public class AlgorithmParameters : Java.Lang.Object
	{
		internal byte[] IV;
	}

	/// <summary>AES/GCM/NoPadding: AES from the framework, GCM (CTR mode and GHASH) written here.</summary>
	public class Cipher : Java.Lang.Object
	{
		readonly string transformation;
		CipherMode mode;
		byte[] key, iv;
		int tagBits = 128;
		readonly MemoryStream buffer = new MemoryStream();

		Cipher(string transformation) { this.transformation = transformation; }

		public static Cipher GetInstance(string transformation)
		{
			// Only AES/GCM transformations are accepted, so AES/CBC or PKCS7 padding throws
			// NoSuchAlgorithmException here, although the platform supports them.
			if (!transformation.StartsWith("AES/GCM/", StringComparison.OrdinalIgnoreCase))
				throw new NoSuchAlgorithmException(transformation);
			return new Cipher(transformation);
		}

		public AlgorithmParameters Parameters => iv == null ? null : new AlgorithmParameters { IV = iv };
		public int BlockSize => 16;
		public byte[] GetIV() => iv == null ? null : (byte[])iv.Clone();

		public void Init(CipherMode opmode, IKey key) => Init(opmode, key, (IAlgorithmParameterSpec)null);

		public void Init(CipherMode opmode, IKey key, AlgorithmParameters @params) =>
			Init(opmode, key, @params == null ? null : new Spec.GCMParameterSpec(128, @params.IV));

		public void Init(CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
		{
			if (key == null) throw new InvalidKeyException("No key");
			mode = opmode;
			this.key = key.GetEncoded();
			buffer.SetLength(0);
			// Any spec other than GCMParameterSpec counts as no parameters, including an
			// IvParameterSpec. Encryption then makes a fresh random 12-byte IV and drops the given
			// one, and decryption throws InvalidKeyException.
			if (@params is Spec.GCMParameterSpec gcm) { iv = gcm.GetIV(); tagBits = gcm.TLen; }
			else if (opmode == CipherMode.EncryptMode) { iv = new byte[12]; new SecureRandom().NextBytes(iv); }
			else throw new InvalidKeyException("IV required");
		}

		/// <summary>
		/// Update never returns output here: all ciphertext or plaintext comes out of DoFinal.
		/// </summary>
		public byte[] Update(byte[] input, int offset, int len) { buffer.Write(input, offset, len); return new byte[0]; }
		public byte[] Update(byte[] input) => Update(input, 0, input.Length);

		public byte[] DoFinal(byte[] input) { buffer.Write(input, 0, input.Length); return DoFinal(); }

		public byte[] DoFinal()
		{
			var data = buffer.ToArray();
			buffer.SetLength(0);
			return mode == CipherMode.EncryptMode ? Gcm.Encrypt(key, iv, data, tagBits / 8) : Gcm.Decrypt(key, iv, data, tagBits / 8);
		}
	}

	public class InvalidKeyException : GeneralSecurityException
	{
		public InvalidKeyException(string message) : base(message) { }
	}

	static class Gcm
	{
		static byte[] EncryptBlock(System.Security.Cryptography.ICryptoTransform aes, byte[] block)
		{
			var o = new byte[16];
			aes.TransformBlock(block, 0, 16, o, 0);
			return o;
		}

		static System.Security.Cryptography.ICryptoTransform Aes(byte[] key)
		{
			var a = System.Security.Cryptography.Aes.Create();
			a.Mode = System.Security.Cryptography.CipherMode.ECB;
			a.Padding = System.Security.Cryptography.PaddingMode.None;
			a.Key = key;
			return a.CreateEncryptor();
		}

		static void Mul(byte[] x, byte[] h)
		{
			var z = new byte[16];
			var v = (byte[])h.Clone();
			for (int i = 0; i < 128; i++)
			{
				if ((x[i / 8] & (0x80 >> (i % 8))) != 0)
					for (int j = 0; j < 16; j++) z[j] ^= v[j];
				bool lsb = (v[15] & 1) != 0;
				for (int j = 15; j > 0; j--) v[j] = (byte)((v[j] >> 1) | (v[j - 1] << 7));
				v[0] >>= 1;
				if (lsb) v[0] ^= 0xe1;
			}
			Array.Copy(z, x, 16);
		}

		static byte[] GHash(byte[] h, byte[] c)
		{
			var y = new byte[16];
			for (int i = 0; i < c.Length; i += 16)
			{
				for (int j = 0; j < 16 && i + j < c.Length; j++) y[j] ^= c[i + j];
				Mul(y, h);
			}
			var len = new byte[16];
			long bits = (long)c.Length * 8;
			for (int j = 0; j < 8; j++) len[15 - j] = (byte)(bits >> (8 * j));
			for (int j = 0; j < 16; j++) y[j] ^= len[j];
			Mul(y, h);
			return y;
		}

		static byte[] Ctr(System.Security.Cryptography.ICryptoTransform aes, byte[] j0, byte[] data)
		{
			var o = new byte[data.Length];
			var ctr = (byte[])j0.Clone();
			for (int i = 0; i < data.Length; i += 16)
			{
				for (int k = 15; k >= 12; k--) if (++ctr[k] != 0) break;
				var ks = EncryptBlock(aes, ctr);
				for (int j = 0; j < 16 && i + j < data.Length; j++) o[i + j] = (byte)(data[i + j] ^ ks[j]);
			}
			return o;
		}

		static byte[] J0(System.Security.Cryptography.ICryptoTransform aes, byte[] h, byte[] iv)
		{
			if (iv.Length == 12) { var j = new byte[16]; Array.Copy(iv, j, 12); j[15] = 1; return j; }
			return GHash(h, iv);
		}

		public static byte[] Encrypt(byte[] key, byte[] iv, byte[] plain, int tagLen)
		{
			var aes = Aes(key);
			var h = EncryptBlock(aes, new byte[16]);
			var j0 = J0(aes, h, iv);
			var c = Ctr(aes, j0, plain);
			var s = GHash(h, c);
			var t = EncryptBlock(aes, j0);
			var o = new byte[c.Length + tagLen];
			Array.Copy(c, o, c.Length);
			for (int i = 0; i < tagLen; i++) o[c.Length + i] = (byte)(s[i] ^ t[i]);
			return o;
		}

		public static byte[] Decrypt(byte[] key, byte[] iv, byte[] data, int tagLen)
		{
			if (data.Length < tagLen) throw new AEADBadTagException("Input too short");
			var aes = Aes(key);
			var h = EncryptBlock(aes, new byte[16]);
			var j0 = J0(aes, h, iv);
			var c = new byte[data.Length - tagLen];
			Array.Copy(data, c, c.Length);
			var s = GHash(h, c);
			var t = EncryptBlock(aes, j0);
			int diff = 0;
			for (int i = 0; i < tagLen; i++) diff |= (byte)(s[i] ^ t[i]) ^ data[c.Length + i];
			if (diff != 0) throw new AEADBadTagException("mac check in GCM failed");
			return Ctr(aes, j0, c);
		}
	}

	/// <summary>Collects what is written and writes the cipher's result to the stream on Close.</summary>
	public class CipherOutputStream : Stream
	{
		readonly Stream inner;
		readonly Cipher cipher;
		bool closed;
		public CipherOutputStream(Stream os, Cipher c) { inner = os; cipher = c; }
		public override void Write(byte[] buffer, int offset, int count) => cipher.Update(buffer, offset, count);
		public override void Flush() { }
		/// <summary>
		/// Nothing reaches the inner stream until Close, and Close leaves the inner stream open.
		/// The Java class writes update output as it goes and closes the underlying stream.
		/// </summary>
		public override void Close()
		{
			if (!closed)
			{
				closed = true;
				var r = cipher.DoFinal();
				inner.Write(r, 0, r.Length);
				inner.Flush();
			}
		}
		protected override void Dispose(bool disposing) { if (disposing) Close(); }
		public override bool CanRead => false;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new NotSupportedException();
		public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
		public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
		public override void SetLength(long value) => throw new NotSupportedException();
	}

	/// <summary>Reads the rest of the stream through the cipher on the first read; Read returns -1 at the end.</summary>
	public class CipherInputStream : Java.IO.InputStream
	{
		readonly Stream source;
		readonly Cipher cipher;
		MemoryStream result;
		public CipherInputStream(Stream @is, Cipher c) { source = @is; cipher = c; }
		public override int Read(byte[] b, int off, int len)
		{
			if (result == null)
			{
				var ms = new MemoryStream();
				source.CopyTo(ms);
				result = new MemoryStream(cipher.DoFinal(ms.ToArray()));
			}
			var n = result.Read(b, off, len);
			return n == 0 ? -1 : n;
		}
		/// <summary>
		/// Close does nothing here, whereas the Java class closes the underlying stream.
		/// </summary>
		public override void Close() { }
	}
}

namespace Javax.Crypto.Spec
{
	public class GCMParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
	{
		readonly byte[] iv;
		public GCMParameterSpec(int tLen, byte[] src) { TLen = tLen; iv = (byte[])src.Clone(); }
		public int TLen { get; }
		public byte[] GetIV() => (byte[])iv.Clone();
	}

	public class IvParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
	{
		readonly byte[] iv;
		public IvParameterSpec(byte[] iv) { this.iv = (byte[])iv.Clone(); }
		public byte[] GetIV() => (byte[])iv.Clone();
	}

	public class SecretKeySpec : Java.Lang.Object, Javax.Crypto.ISecretKey
	{
		readonly byte[] key;
		public SecretKeySpec(byte[] key, string algorithm) { this.key = (byte[])key.Clone(); Algorithm = algorithm; }
		public string Algorithm { get; }
		public byte[] GetEncoded() => (byte[])key.Clone();
	}
}

namespace Android.Security.Keystore
{
	using System;

	public static class KeyProperties
	{
		public const string KeyAlgorithmAes = "AES";
		public const string BlockModeGcm = "GCM";
		public const string BlockModeCbc = "CBC";
		public const string EncryptionPaddingNone = "NoPadding";
		public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
	}

	[Flags]
	public enum KeyStorePurpose { Encrypt = 1, Decrypt = 2, Sign = 4, Verify = 8 }

	public class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
	{
		public string KeystoreAlias { get; private set; }
		public int KeySize { get; private set; } = -1;
		public KeyStorePurpose Purposes { get; private set; }
		public bool IsUserAuthenticationRequired { get; private set; }

		public class Builder : Java.Lang.Object
		{
			readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();
			public Builder(string keystoreAlias, KeyStorePurpose purposes) { spec.KeystoreAlias = keystoreAlias; spec.Purposes = purposes; }
			/// <summary>
			/// Block modes, paddings, the randomized-encryption flag and invalidation are dropped
			/// here, so the key carries none of the usage restrictions the Android keystore
			/// enforces.
			/// </summary>
			public Builder SetBlockModes(params string[] blockModes) => this;
			public Builder SetEncryptionPaddings(params string[] paddings) => this;
			public Builder SetKeySize(int keySize) { spec.KeySize = keySize; return this; }
			public Builder SetUserAuthenticationRequired(bool required) { spec.IsUserAuthenticationRequired = required; return this; }
			public Builder SetRandomizedEncryptionRequired(bool required) => this;
			public Builder SetInvalidatedByBiometricEnrollment(bool invalidateKey) => this;
			public KeyGenParameterSpec Build() => spec;
		}
	}
}

namespace Android.Security
{
	using Android.Content;
	using Java.Security;
	using Java.Security.Cert;

	public class KeyChainException : GeneralSecurityException
	{
		public KeyChainException(string message) : base(message) { }
	}

	public interface IKeyChainAliasCallback : Android.Runtime.IJavaObject { void Alias(string alias); }

	/// <summary>The device's credential store: it holds no certificates here.</summary>
	public static class KeyChain
	{
		public static X509Certificate[] GetCertificateChain(Context context, string alias) => null;
		public static IPrivateKey GetPrivateKey(Context context, string alias) => null;
		/// <summary>
		/// This calls back at once with a null alias, as if the user had declined. Android shows a
		/// picker instead.
		/// </summary>
		public static void ChoosePrivateKeyAlias(Android.App.Activity activity, IKeyChainAliasCallback response, string[] keyTypes,
			IPrincipal[] issuers, string host, int port, string alias) => response?.Alias(null);
		public static Intent CreateInstallIntent() => new Intent("android.credentials.INSTALL");
		public const string ExtraPkcs12 = "PKCS12";
		public const string ExtraName = "name";
	}
}

namespace Javax.Net.Ssl
{
	using System;
	using Android.Runtime;
	using Java.Security;
	using Java.Security.Cert;

	public interface ITrustManager : IJavaObject { }

	public interface IX509TrustManager : ITrustManager
	{
		void CheckClientTrusted(X509Certificate[] chain, string authType);
		void CheckServerTrusted(X509Certificate[] chain, string authType);
		X509Certificate[] GetAcceptedIssuers();
	}

	public interface IKeyManager : IJavaObject { }

	public interface ISSLSession : IJavaObject { string PeerHost { get; } }

	public interface IHostnameVerifier : IJavaObject { bool Verify(string hostname, ISSLSession session); }

	public abstract class X509ExtendedKeyManager : Java.Lang.Object, IKeyManager
	{
		public abstract string ChooseClientAlias(string[] keyType, IPrincipal[] issuers, Java.Net.Socket socket);
		public abstract string ChooseServerAlias(string keyType, IPrincipal[] issuers, Java.Net.Socket socket);
		public abstract X509Certificate[] GetCertificateChain(string alias);
		public abstract string[] GetClientAliases(string keyType, IPrincipal[] issuers);
		public abstract IPrivateKey GetPrivateKey(string alias);
		public abstract string[] GetServerAliases(string keyType, IPrincipal[] issuers);
	}

	/// <summary>Trust managers that accept what the framework's own certificate check accepts.</summary>
	public class TrustManagerFactory : Java.Lang.Object
	{
		public static string DefaultAlgorithm => "PKIX";
		public static TrustManagerFactory GetInstance(string algorithm) => new TrustManagerFactory();
		/// <summary>
		/// The given KeyStore is ignored, so its certificates add no trust. Only the framework's
		/// system roots decide, while Android trusts exactly that store's entries.
		/// </summary>
		public void Init(KeyStore ks) { }
		public ITrustManager[] GetTrustManagers() => new ITrustManager[] { new SystemTrustManager() };

		sealed class SystemTrustManager : Java.Lang.Object, IX509TrustManager
		{
			public void CheckClientTrusted(X509Certificate[] chain, string authType) => Check(chain);
			public void CheckServerTrusted(X509Certificate[] chain, string authType) => Check(chain);
			public X509Certificate[] GetAcceptedIssuers() => new X509Certificate[0];
			static void Check(X509Certificate[] chain)
			{
				if (chain == null || chain.Length == 0) throw new CertificateException("Empty chain");
				var c = new System.Security.Cryptography.X509Certificates.X509Chain();
				for (int i = 1; i < chain.Length; i++) c.ChainPolicy.ExtraStore.Add(chain[i].cert);
				if (!c.Build(chain[0].cert)) throw new CertificateException("Chain not trusted");
			}
		}
	}

	public class KeyManagerFactory : Java.Lang.Object
	{
		public static string DefaultAlgorithm => "PKIX";
		public static KeyManagerFactory GetInstance(string algorithm) => new KeyManagerFactory();
		public void Init(KeyStore ks, char[] password) { }
		/// <summary>
		/// No key managers are ever returned, and Init drops its store, so no client certificate is
		/// offered.
		/// </summary>
		public IKeyManager[] GetKeyManagers() => new IKeyManager[0];
	}

	public class SSLContext : Java.Lang.Object
	{
		public static SSLContext GetInstance(string protocol) => new SSLContext();
		public void Init(IKeyManager[] km, ITrustManager[] tm, SecureRandom random) { KeyManagers = km; TrustManagers = tm; }
		public IKeyManager[] KeyManagers { get; private set; }
		public ITrustManager[] TrustManagers { get; private set; }
		/// <summary>
		/// The factory is new on each call and does not use the managers given to Init.
		/// </summary>
		public SSLSocketFactory SocketFactory => new SSLSocketFactory();
	}

	public class SSLSocketFactory : Java.Lang.Object { }

	public static class HttpsURLConnection
	{
		public static IHostnameVerifier DefaultHostnameVerifier { get; set; } = new StrictHostnameVerifier();

		sealed class StrictHostnameVerifier : Java.Lang.Object, IHostnameVerifier
		{
			/// <summary>
			/// This only compares the host string with PeerHost and looks at no certificate names
			/// or wildcards, unlike the platform verifier.
			/// </summary>
			public bool Verify(string hostname, ISSLSession session) =>
				session != null && string.Equals(hostname, session.PeerHost, StringComparison.OrdinalIgnoreCase);
		}
	}
}

namespace Xamarin.Android.Net
{
	using System;
	using System.Collections.Generic;
	using System.Net.Http;

	/// <summary>Hands on to the framework's HTTP handler.</summary>
	public class AndroidMessageHandler : HttpClientHandler
	{
		/// <summary>
		/// This class does not pass the trusted certificates or the two timeouts on to the
		/// framework handler it derives from.
		/// </summary>
		public IList<Java.Security.Cert.Certificate> TrustedCerts { get; set; }
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(120);
		public TimeSpan ReadTimeout { get; set; } = TimeSpan.FromSeconds(100);
		public new bool CheckCertificateRevocationList { get; set; }
	}

	public class AndroidClientHandler : AndroidMessageHandler { }
}
