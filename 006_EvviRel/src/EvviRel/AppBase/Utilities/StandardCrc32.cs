/*
 * Computes the common CRC-32 checksum. The register starts at 0xFFFFFFFF and is updated byte by
 * byte through a 256-entry table, which the constructor builds for each instance. It is
 * complemented at the end, so empty input gives 0.
 */
using System;

namespace EvviRel.AppBase.Utilities
{
    public class Crc32
    {
        private uint[] crc32Table;

        public Crc32()
        {
            var polynomial = 0xedb88320u;

            crc32Table = new uint[256];
            for (uint i = 0; i < crc32Table.Length; i++)
            {
                var tableEntry = i;
                for (var j = 8; j > 0; j--)
                {
                    if ((tableEntry & 1) == 1)
                        tableEntry = (tableEntry >> 1) ^ polynomial;
                    else
                        tableEntry = tableEntry >> 1;
                }
                crc32Table[i] = tableEntry;
            }
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            var crc = 0xffffffff;
            for (var i = 0; i < bytes.Length; ++i)
            {
                var index = (byte)(((crc) & 0xff) ^ bytes[i]);
                crc = (crc >> 8) ^ crc32Table[index];
            }
            return ~crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            // BitConverter uses the machine's byte order, unlike the big-endian bytes from
            // CRC32.byteCRC32.
            return BitConverter.GetBytes(this.ComputeChecksum(bytes));
        }
    }
}
