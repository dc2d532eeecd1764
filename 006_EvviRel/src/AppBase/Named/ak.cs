/*
 * Creates a symmetric cipher from a one-byte code and copies data from one stream to another in
 * fixed-size chunks.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AppBase.Named;

#pragma warning disable 1591

internal class ak
{
    /// <summary>
    /// Codes 1 through 5 map to the built-in algorithm factories and 6 to aj; any other byte,
    /// including 0, throws NotSupportedException with that code in the message.
    /// </summary>
    public static SymmetricAlgorithm ap(byte a)
    {
        return a switch
        {
            1 => System.Security.Cryptography.DES.Create(),
            2 => Aes.Create(),
            3 => System.Security.Cryptography.TripleDES.Create(),
            4 => Rijndael.Create(),
            5 => RC2.Create(),
            6 => new aj(),
            _ => throw new NotSupportedException(string.Format("Not supported encryption code {0}", a)),
        };
    }

    public static void aq(Stream a, Stream b)
    {
        byte[] array = new byte[4096];
        int count;
        // Loops until Read returns 0 and writes only the bytes actually read, so a short final
        // chunk is copied exactly; neither stream is closed here.
        while ((count = a.Read(array, 0, array.Length)) > 0)
        {
            b.Write(array, 0, count);
        }
    }
}
