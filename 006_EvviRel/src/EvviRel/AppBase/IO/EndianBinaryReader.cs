using System;
using System.IO;

namespace EvviRel.AppBase.IO
{
	/// <summary>
	/// Reads numbers from a stream in the byte order of its converter. A number cut short by the
	/// end of the stream throws EndOfStreamException. Disposing closes the stream.
	/// </summary>
	public class EndianBinaryReader : IDisposable
	{
		private readonly EndianBitConverter bitConverter;
		private Stream stream;
		private readonly byte[] buffer = new byte[8];

		public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
		{
			this.bitConverter = bitConverter ?? throw new ArgumentNullException(nameof(bitConverter));
			this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
		}

		public int ReadInt32() => bitConverter.ToInt32(Fill(4), 0);

		public long ReadInt64() => bitConverter.ToInt64(Fill(8), 0);

		public double ReadDouble() => bitConverter.ToDouble(Fill(8), 0);

		/// <summary>
		/// Reads up to count bytes; returns how many were read, 0 at the end of the stream.
		/// </summary>
		public int Read(byte[] data, int index, int count) => stream.Read(data, index, count);

		private byte[] Fill(int count)
		{
			var read = 0;
			while (read < count)
			{
				var r = stream.Read(buffer, read, count - read);
				if (r <= 0)
					throw new EndOfStreamException();
				read += r;
			}
			return buffer;
		}

		public void Dispose()
		{
			if (stream == null) return;
			stream.Dispose();
			stream = null;
		}
	}
}
