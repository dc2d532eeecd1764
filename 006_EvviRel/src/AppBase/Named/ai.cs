using System;
using System.IO;

namespace AppBase.Named;

#pragma warning disable 1591

internal sealed partial class ai
{
    /// <summary>
    /// Copies every decompressed byte from a into b. Reading starts at a's current position, and b
    /// is neither flushed nor rewound.
    /// </summary>
    public static void w(Stream a, Stream b)
    {
        byte[] array = new byte[81920];
        ai.a reader = new ai.a(a);
        int count;
        while ((count = reader.x(array, 0, array.Length)) > 0)
        {
            b.Write(array, 0, count);
        }
    }

    public sealed partial class a
    {
        private b l;

        private ah m;

        private bool n;

        private int o;

        private long p;

        private long q;

        private bool r;

        private int s;

        private bool t;

        private c yo = new c(32769);

        /// <summary>
        /// A value of -1 means no block is active, so x reads the next header through y.
        /// </summary>
        private int b = -1;

        private int c = -1;

        public a(Stream a)
        {
            l = new b(a);
        }

        /// <summary>
        /// Fills a from offset b with up to c bytes. It returns fewer than c only at the end of the
        /// data, and returns 0 when c is 0 or the data has ended.
        /// </summary>
        public int x(byte[] a, int b, int c)
        {
            if (c != 0)
            {
                if (r)
                {
                    return 0;
                }
                int total = 0;
                while (total < c)
                {
                    while (this.b < 0 && !r)
                    {
                        // y returns false once the block after the final one is requested, and r
                        // then stays set.
                        r = !y();
                    }
                    if (r)
                    {
                        break;
                    }
                    int count = z(a, b + total, c - total);
                    if (count > 0)
                    {
                        total += count;
                    }
                    else
                    {
                        // When z returns 0 the current block is finished, so the next pass reads a
                        // new header.
                        this.b = -1;
                    }
                }
                return total;
            }
            return 0;
        }

        /// <summary>
        /// Reads one block header. It returns false only when the previous header carried the final
        /// flag.
        /// </summary>
        private bool y()
        {
            if (n)
            {
                return false;
            }
            // p and q hold l.c, the count of bits consumed, before and after the header.
            p = l.c;
            n = l.ai(1) > 0;
            b = l.ai(3);
            // Type 2 holds stored data. The reader skips to the byte boundary, then reads a 16-bit
            // length XORed with 4727.
            if (b == 2)
            {
                l.aj();
                o = l.ai(16) ^ 4727;
                m = null;
                t = true;
            }
            else if (b == 1)
            {
                o = 0;
                m = global::ad.yi;
                t = false;
            }
            else if (b == 5)
            {
                // Type 5 reads its own code lengths before building its tables.
                ag(l, out var literalLengths, out var distanceLengths);
                o = 0;
                m = global::ad.h(literalLengths, distanceLengths);
                t = false;
            }
            q = l.c;
            return true;
        }

        /// <summary>
        /// Reads and discards the rest of the data, up to and including the final block.
        /// </summary>
        public void ac()
        {
            byte[] buffer = new byte[1024];
            while (x(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks the tree one bit per level, going to b on bit 1 and to m on bit 0. It stops at a
        /// node whose a is set and returns that node's l.
        /// </summary>
        private static int ad(b a, ag b)
        {
            ag node;
            for (node = b; node != null && !node.a; node = ((a.ai(1) > 0) ? node.b : node.m))
            {
            }
            return node.l;
        }

        private static int ae(b a, int b)
        {
            global::ad.k(b, out var baseValue, out var extraBits);
            if (extraBits > 0)
            {
                return baseValue + a.ai(extraBits);
            }
            return baseValue;
        }

        private static int af(b a, ag b)
        {
            int symbol = ad(a, b);
            int extraBits = global::ad.yn[symbol];
            int baseValue = global::ad.ym[symbol];
            int extra = 0;
            if (extraBits > 0)
            {
                extra = a.ai(extraBits);
            }
            return baseValue + extra;
        }

        private void ag(b a, out af[] b, out af[] c)
        {
            // The header gives 257 to 288 literal lengths, 1 to 32 distance lengths and 4 to 19
            // code-length lengths.
            int literalCount = a.ai(5) + 257;
            int distanceCount = a.ai(5) + 1;
            int codeLengthCount = a.ai(4) + 4;
            int[] codeLengths = new int[19];
            // Lengths are stored in the order given by ad.yj, and any entry not read stays 0.
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengths[global::ad.yj[i]] = a.ai(3);
            }
            ag tree = global::ad.i(global::ad.f(codeLengths));
            // Literal and distance lengths are read as one run, so a repeat may cross from one set
            // into the other.
            int[] items = ah(a, tree, literalCount + distanceCount);
            b = new af[literalCount];
            int j;
            for (j = 0; j < literalCount; j++)
            {
                b[j].l = items[j];
            }
            global::ad.g(b);
            c = new af[distanceCount];
            for (j = 0; j < distanceCount; j++)
            {
                c[j].l = items[j + literalCount];
            }
            global::ad.g(c);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths. Symbol 16 repeats the previous length 3 to 6 times, and 17
        /// and 18 skip 3 to 10 and 11 to 138 entries.
        /// </summary>
        private static int[] ah(b a, ag b, int c)
        {
            int[] lengths = new int[c];
            int index = 0;
            while (index < c)
            {
                int symbol = ad(a, b);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = a.ai(2) + 3;
                    // A repeat needs a previous length and must fit within c, otherwise
                    // InvalidDataException is thrown.
                    if (index == 0 || index + repeat > c)
                    {
                        throw new InvalidDataException("Invalid code length repeat.");
                    }
                    for (int k = 0; k < repeat; k++)
                    {
                        lengths[index + k] = lengths[index - 1];
                    }
                    // One is subtracted because index++ below also advances. For example, extra
                    // bits 10 give a repeat of 5, and index moves 5 in total.
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = a.ai(3) + 3;
                    // Skipped entries need no write, because the new array already holds zeros.
                    index += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = a.ai(7) + 11;
                    index += repeat - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Bit reader that takes the least significant bit first. l bits of a are used, m bits are
    /// loaded, and c counts bits consumed.
    /// </summary>
    private sealed class b
    {
        private uint a;

        private int l;

        private int m;

        private Stream yp;

        internal long c;

        internal b(Stream a)
        {
            yp = a;
        }

        internal int ai(int a)
        {
            c += a;
            for (int missing = a - (m - l); missing > 0; missing -= 8)
            {
                // At end of stream ReadByte returns -1, and the checked cast throws
                // OverflowException.
                this.a |= checked((uint)yp.ReadByte()) << m;
                m += 8;
            }
            int result = (int)(this.a >> l) & ((1 << a) - 1);
            this.l += a;
            // After each call l stays below 8, so with a at most 16 no more than 30 bits are ever
            // held.
            if (m == this.l)
            {
                m = (this.l = 0);
                this.a = 0u;
            }
            else if (this.l >= 8)
            {
                this.a >>= this.l;
                m -= this.l;
                this.l = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops buffered bits up to the next byte boundary and adds them to c.
        /// </summary>
        internal void aj()
        {
            if (m != l)
            {
                c += m - l;
            }
            m = (l = 0);
            a = 0u;
        }

        /// <summary>
        /// Reads straight from the stream, so call it only when no bits are buffered, as after aj.
        /// </summary>
        internal void ak(byte[] a, int b, int c)
        {
            int count = yp.Read(a, b, c);
            this.c += (long)(count << 3);
        }
    }

    /// <summary>
    /// Ring buffer of m bytes. l is the next write slot and b the total number of bytes ever
    /// written.
    /// </summary>
    private sealed class c
    {
        private byte[] a;

        private int l;

        internal int m;

        internal long b;

        internal c(int a)
        {
            m = a;
            this.a = new byte[a];
        }

        internal void al(byte a)
        {
            this.a[l++] = a;
            if (l >= m)
            {
                l = 0;
            }
            b++;
        }

        internal void am(byte[] a, int b, int c)
        {
            this.b += c;
            if (c < m)
            {
                if (l + c > m)
                {
                    int firstPart = m - l;
                    int secondPart = l + c - m;
                    Array.Copy(a, b, this.a, l, firstPart);
                    Array.Copy(a, (b + firstPart), this.a, 0, secondPart);
                    l = secondPart;
                }
                else
                {
                    Array.Copy(a, b, this.a, l, c);
                    l += c;
                    if (l == m)
                    {
                        l = 0;
                    }
                }
            }
            else
            {
                Array.Copy(a, b, this.a, 0, m);
                l = 0;
            }
        }

        /// <summary>
        /// Returns b bytes starting a bytes behind the write slot. Example: with m 32769, l 10, a
        /// 20 and b 15, it takes 10 bytes from index 32759, then 5 from 0.
        /// </summary>
        internal byte[] an(int a, int b)
        {
            byte[] array = new byte[b];
            if (this.l - a >= 0)
            {
                Array.Copy(this.a, (this.l - a), array, 0, b);
            }
            else
            {
                int tail = a - this.l;
                if (tail >= b)
                {
                    Array.Copy(this.a, (m - tail), array, 0, b);
                    return array;
                }
                Array.Copy(this.a, (m - tail), array, 0, tail);
                Array.Copy(this.a, 0, array, tail, b - tail);
            }
            return array;
        }
    }
}
