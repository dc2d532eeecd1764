using EvviRel.AppBase.Utilities;
using Xunit;

namespace Tests.EvviRel
{
    public class Crc32Tests
    {
        // The reflected 0xEDB88320 table with no final inversion: the standard check value of
        // "123456789" (0xCBF43926) comes out bitwise complemented, big-endian in byteCRC32.
        [Fact]
        public void Crc32GivesTheUninvertedCheckValue()
        {
            var crc = new CRC32();
            Assert.Equal(~0xCBF43926u, crc.crc32("123456789"));
            Assert.Equal(new byte[] { 0x34, 0x0B, 0xC6, 0xD9 }, crc.byteCRC32("123456789"));
        }
    }
}
