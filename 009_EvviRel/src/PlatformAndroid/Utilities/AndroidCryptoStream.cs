/*
 * Wraps a stream in DES encryption. CreateWrite encrypts whatever is written through it into the
 * source stream, and CreateRead decrypts what is read from the source. Both use the same key and
 * IV, so data written by one can be read back by the other.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvviRel.PlatformAndroid.Utilities
{
    public partial class AndroidCryptoStream : CryptoStream
    {
        /// <summary>
        /// Private, so instances come only from the two factories, which fix the transform and the
        /// direction.
        /// </summary>
        private AndroidCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode)
            : base(stream, transform, mode)
        {
        }

        public static AndroidCryptoStream CreateWrite(Stream source)
        {
            DES provider = DES.Create();

            // The key and IV must each be eight bytes for DES. These lines sit outside the try, so
            // a wrong length throws instead of returning null.
            provider.IV = ASCIIEncoding.ASCII.GetBytes("4@98xS$6");
            provider.Key = ASCIIEncoding.ASCII.GetBytes("4@98xS$6");

            try
            {
                var encryptor = provider.CreateEncryptor();
                return new AndroidCryptoStream(source, encryptor, CryptoStreamMode.Write);
            }
            catch
            {
                // A failure while creating the encryptor gives null rather than an exception, so
                // callers must check the result.
                return null;
            }
        }

        public static AndroidCryptoStream CreateRead(Stream source)
        {
            DES provider = DES.Create();

            // These values must match CreateWrite's exactly, or the decrypted bytes are wrong.
            provider.Key = ASCIIEncoding.ASCII.GetBytes("4@98xS$6");
            provider.IV = ASCIIEncoding.ASCII.GetBytes("4@98xS$6");

            try
            {
                var decryptor = provider.CreateDecryptor();
                return new AndroidCryptoStream(source, decryptor, CryptoStreamMode.Read);
            }
            catch
            {
                return null;
            }
        }
    }
}
