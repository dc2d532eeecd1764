/*
 * Turns int, long and double values into bytes through the given EndianBitConverter and writes
 * each array straight to the stream, with no buffering of its own. Byte arrays are written as they
 * stand. The writer owns the stream: Dispose flushes and disposes it once and ignores later calls.
 */
using System;
using System.IO;
using System.Text;

namespace EvviRel.AppBase.IO
{
	/// <summary>
	/// Writes numbers to a stream in the byte order of its converter. Disposing closes the stream.
	/// </summary>
	public class EndianBinaryWriter : IDisposable
	{
		private readonly EndianBitConverter bitConverter;
		private Stream stream;

		public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream, Encoding encoding)
		{
			this.bitConverter = bitConverter ?? throw new ArgumentNullException(nameof(bitConverter));
			this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
			Encoding = encoding;
		}

		public Encoding Encoding { get; private set; }

		public void Write(int value) => Write(bitConverter.GetBytes(value));

		public void Write(long value) => Write(bitConverter.GetBytes(value));

		public void Write(double value) => Write(bitConverter.GetBytes(value));

		/// <summary>
		/// The whole array is written, starting at offset 0.
		/// </summary>
		public void Write(byte[] value) => stream.Write(value, 0, value.Length);

		public void Flush() => stream.Flush();

		public void Dispose()
		{
			// The stream is set to null after it is disposed, so a second Dispose does nothing.
			if (stream == null) return;
			stream.Flush();
			stream.Dispose();
			stream = null;
		}
	}
}
