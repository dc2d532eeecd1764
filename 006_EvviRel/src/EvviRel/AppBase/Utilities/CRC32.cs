/*
 * Computes a table-driven CRC over bytes or UTF-8 encoded strings and returns it either as a uint
 * or as four big-endian bytes. The static constructor fills the shared 256-entry table once. Every
 * public overload seeds the register with uint.MaxValue and passes through to the index/length
 * loop. That loop returns the register without a final bit inversion, so for the same bytes the
 * result is the bitwise complement of Crc32.ComputeChecksum.
 */
using System.Text;

namespace EvviRel.AppBase.Utilities
{
    public class CRC32
    {
        private static uint[] arrCrcTable;
        private uint crc;

        public CRC32()
        {

        }

        /// <summary>
        /// 0xEDB88320 is the reflected CRC-32 polynomial; entry i is byte i shifted right eight
        /// times, XORing in the polynomial whenever a 1 bit drops out.
        /// </summary>
        static CRC32()
        {
            uint dwPolynomial = 0xEDB88320;
            uint i, j;

            arrCrcTable = new uint[256];

            uint dwCrc;
            for (i = 0; i < 256; i++)
            {
                dwCrc = i;
                for (j = 8; j > 0; j--)
                {
                    if ((dwCrc & 1) == 1)
                    {
                        dwCrc = (dwCrc >> 1) ^ dwPolynomial;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                arrCrcTable[i] = dwCrc;
            }
        }

        public uint crc32(string buffer)
        {
            return crc32(buffer, uint.MaxValue);
        }

        public uint crc32(byte[] buffer)
        {
            return crc32(buffer, uint.MaxValue);
        }

        public byte[] byteCRC32(byte[] buffer)
        {
            return _IntTobyte(crc32(buffer, uint.MaxValue));
        }

        public byte[] byteCRC32(string buffer)
        {
            return _IntTobyte(crc32(buffer, uint.MaxValue));
        }

        /// <summary>
        /// Most significant byte first: 0x12345678 gives {0x12, 0x34, 0x56, 0x78}.
        /// </summary>
        static byte[] _IntTobyte(uint value)
        {
            return new byte[]
            {
	            (byte)((value >> 24) & 0xff),
	            (byte)((value >> 16) & 0xff),
	            (byte)((value >> 8) & 0xff),
	            (byte)(value & 0xff)
            };
        }

        private uint crc32(string buffer, uint init)
        {
            byte[] u8Input = new UTF8Encoding().GetBytes(buffer);

            return crc32(u8Input, init);
        }

        private uint crc32(byte[] buffer, uint init)
        {
            return crc32(buffer, 0, buffer.Length, init);
        }

        private uint crc32(byte[] buffer, int index, int length, uint init)
        {
            int currentIndex = index;
            // The register is reset on each call, so an earlier checksum does not carry into the
            // next; an empty buffer returns init, which is 0xFFFFFFFF for the public overloads.
            crc = init;
            while (length-- != 0)
            {
                uint tmp = crc >> 8;
                uint tmp2 = arrCrcTable[((int)crc ^ buffer[currentIndex++]) & 0xff];
                crc = (tmp ^ tmp2);
            }
            return crc;
        }
    }


}
