namespace EvviRel.AppBase.Utilities
{
	/// <summary>
	/// Running CRC-32 as Java's java.util.zip.CRC32 computes it (reflected polynomial 0xEDB88320,
	/// start 0xFFFFFFFF, result inverted), so checksums match those the server computes. Update
	/// may be called any number of times; Value is the checksum of all bytes so far.
	/// </summary>
	public class Crc32Hasher
	{
		private static readonly uint[] Table = BuildTable();

		private uint crc = 0xFFFFFFFF;

		public ulong Value => ~crc;

		public void Reset()
		{
			crc = 0xFFFFFFFF;
		}

		public void Update(byte b)
		{
			crc = (crc >> 8) ^ Table[(crc ^ b) & 0xFF];
		}

		public void Update(byte[] buffer)
		{
			Update(buffer, 0, buffer.Length);
		}

		public void Update(byte[] buffer, int start, int count)
		{
			for (var i = start; i < start + count; i++)
				crc = (crc >> 8) ^ Table[(crc ^ buffer[i]) & 0xFF];
		}

		private static uint[] BuildTable()
		{
			var table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				var c = i;
				for (var j = 0; j < 8; j++)
					c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320 : c >> 1;
				table[i] = c;
			}
			return table;
		}
	}
}
