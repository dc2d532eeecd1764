using System;
using System.Runtime.InteropServices;

namespace EvviRel.IOS.Database
{
	/// <summary>
	/// Hands Microsoft.Data.Sqlite the native SQLCipher library (libsqlcipher.so.0), the SQLite
	/// build that supports the encryption key LOSqliteDB opens its databases with. Loaded through
	/// SQLitePCLRaw's dynamic provider once, before the first connection.
	/// </summary>
	public static class SqlCipherProvider
	{
		private const string LibraryName = "libsqlcipher.so.0";
		private static readonly object SyncRoot = new object();
		private static bool initialized;

		public static void Init()
		{
			lock (SyncRoot)
			{
				if (initialized) return;
				SQLitePCL.SQLite3Provider_dynamic_cdecl.Setup("sqlcipher", new FunctionPointers(LibraryName));
				SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_dynamic_cdecl());
				initialized = true;
			}
		}

		/// <summary>
		/// Looks the SQLite functions up in the loaded library (dlopen/dlsym).
		/// </summary>
		private sealed class FunctionPointers : SQLitePCL.IGetFunctionPointer
		{
			private const int RTLD_NOW = 2;
			private readonly IntPtr handle;

			[DllImport("libdl.so.2")]
			private static extern IntPtr dlopen(string fileName, int flags);

			[DllImport("libdl.so.2")]
			private static extern IntPtr dlsym(IntPtr handle, string name);

			public FunctionPointers(string library)
			{
				handle = dlopen(library, RTLD_NOW);
				if (handle == IntPtr.Zero)
					throw new DllNotFoundException(library + " (SQLCipher) could not be loaded");
			}

			public IntPtr GetFunctionPointer(string name)
			{
				return dlsym(handle, name);
			}
		}
	}
}
