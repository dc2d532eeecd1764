using System;
using System.Security.Cryptography;

namespace AppBase.Utils;

public class RandomGenerator 
{
    // returns an int between int.MinValue and int.MaxValue
    public static int RandomInt()
    {
        // Each call creates a new cryptographic generator and draws 4 fresh bytes from it.
        var rng = RandomNumberGenerator.Create();
        byte[] buffer = new byte[4];
        rng.GetBytes(buffer);
        // Every 32-bit pattern maps to one value, so negative results come out as often as
        // positive ones.
        return BitConverter.ToInt32(buffer, 0);
    }

    // returns an int between zero and (maxValue - 1).
    public static int RandomMaxInt(int maxValue)
    {
        // 0x7FFFFFFF / maxValue*maxValue has a slight modulo bias, but this can be ignored for our purposes.
        // .NET implements Random.Next() with the condition i != maxValue, which causes about half the numbers to be ignored on average.

        // even better would be to avoid modulo entirely by using multiplication.
        // See http://www.pcg-random.org/posts/bounded-rands.html

        return (RandomInt() & 0x7FFFFFFF) % maxValue;
    }
}
