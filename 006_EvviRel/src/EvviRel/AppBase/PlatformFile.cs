using System;
using System.IO;

namespace EvviRel.AppBase
{
	/// <summary>
	/// A file the user picked on the platform: its name, where it lies (when known), its size in
	/// bytes and an open stream on its content. The receiver owns the stream; Dispose closes it.
	/// </summary>
	public class PlatformFile : IDisposable
	{
		public string Name { get; set; }

		public string FullPath { get; set; }

		public long Size { get; set; }

		public Stream Stream { get; set; }

		public void Dispose()
		{
			Stream?.Dispose();
			Stream = null;
		}
	}
}
