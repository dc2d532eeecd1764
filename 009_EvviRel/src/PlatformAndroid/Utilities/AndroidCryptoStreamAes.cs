using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvviRel.PlatformAndroid.Utilities;

public class AndroidCryptoStream : CryptoStream
{
    private AndroidCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode)
        : base(stream, transform, mode)
    {
    }

    /// <summary>
    /// Creates a cryptostream suited to writing crypto data.
    /// </summary>
    /// <param name="source">The stream that receives the encrypted data.</param>
    /// <returns>Returns a cryptostream to write crypto data to.</returns>
    public static AndroidCryptoStream CreateWrite(Stream source)
    {
        var des = Aes.Create();
        des.Key = Encoding.ASCII.GetBytes("HR$2pIjHR$2pIj12");
        des.IV = Encoding.ASCII.GetBytes("HR$2pIjHR$2pIj12");
        return new AndroidCryptoStream(source, des.CreateEncryptor(), CryptoStreamMode.Write);
    }

    /// <summary>
    /// Creates a cryptostream suited to reading crypto data.
    /// </summary>
    /// <param name="source">The stream to read the encrypted data from.</param>
    /// <returns>Returns a cryptostream to read crypto data from.</returns>
    public static AndroidCryptoStream CreateRead(Stream source)
    {
        var des = Aes.Create();
        des.Key = Encoding.ASCII.GetBytes("HR$2pIjHR$2pIj12");
        des.IV = Encoding.ASCII.GetBytes("HR$2pIjHR$2pIj12");
        return new AndroidCryptoStream(source, des.CreateDecryptor(), CryptoStreamMode.Read);
    }
}
