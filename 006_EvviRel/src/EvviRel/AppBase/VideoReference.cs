using System;
using System.IO;

namespace EvviRel.AppBase
{
	/// <summary>
	/// A recorded video: an open stream on the file and a JPEG thumbnail. The receiver owns the
	/// stream; Dispose closes it.
	/// </summary>
	public class VideoReference : IDisposable
	{
		public VideoReference(Stream stream, byte[] thumbnail)
		{
			Stream = stream;
			Thumbnail = thumbnail;
		}

		public Stream Stream { get; private set; }

		public byte[] Thumbnail { get; private set; }

		public void Dispose()
		{
			Stream?.Dispose();
			Stream = null;
		}
	}
}
