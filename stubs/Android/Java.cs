// Stand-in (see Android.cs): the Java.* types that 008, 009 and 010 call.
namespace Java.Lang
{
	using System;
	using System.Collections.Generic;
	using Android.Runtime;

	public class Object : IJavaObject
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
		public IntPtr Handle { get; protected set; }
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
		public virtual string ToString(string format) => ToString();
		public static implicit operator Object(string value) => value == null ? null : new String(value);
		public static explicit operator string(Object value) => value?.ToString();
		public Class Class => new Class(GetType());
		public static implicit operator Object(int value) => new Integer(value);
		public static implicit operator Object(bool value) => new Boolean(value);
		public static implicit operator Object(long value) => new Long(value);
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		ICharSequence SubSequenceFormatted(int start, int end);
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string value) { this.value = value ?? ""; }
		public char CharAt(int index) => value[index];
		public int Length() => value.Length;
		public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
		public override string ToString() => value;
		public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
	}

	public sealed class Integer : Object
	{
		readonly int value;
		public Integer(int value) { this.value = value; }
		public int IntValue() => value;
		/// <summary>
		/// int.Parse accepts surrounding whitespace and throws FormatException, whereas Java
		/// rejects whitespace with NumberFormatException.
		/// </summary>
		public static int ParseInt(string s) => int.Parse(s);
		public static string ToHexString(int i) => i.ToString("x");
		public override string ToString() => value.ToString();
	}

	public sealed class Long : Object
	{
		public Long(long value) { LongValue = value; }
		public long LongValue { get; }
		public override string ToString() => LongValue.ToString();
	}

	public sealed class Boolean : Object
	{
		public Boolean(bool value) { BooleanValue = value; }
		public bool BooleanValue { get; }
		public override string ToString() => BooleanValue ? "true" : "false";
	}

	public interface IRunnable : IJavaObject { void Run(); }

	public class Runnable : Object, IRunnable
	{
		readonly Action action;
		public Runnable(Action action) { this.action = action; }
		public void Run() => action?.Invoke();
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
		public Throwable(IntPtr handle, JniHandleOwnership transfer) { }
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose() { }
		public virtual string LocalizedMessage => Message;
		public virtual Throwable Cause => InnerException as Throwable;
		public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
		public void PrintStackTrace() => Console.Error.WriteLine(this);
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
		public Exception(IntPtr handle, JniHandleOwnership transfer) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
		public RuntimeException(string message, Throwable cause) : base(message, cause) { }
		public RuntimeException(Throwable cause) : base(cause?.Message, cause) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException() { }
		public IllegalStateException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException() { }
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class InterruptedException : Exception { }

	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException(string name) : base(name) { }
	}

	public class SecurityException : RuntimeException
	{
		public SecurityException() { }
		public SecurityException(string message) : base(message) { }
	}

	public class Thread : Object
	{
		/// <summary>
		/// All threads share this one instance, whose Name is taken on first use, where Java gives
		/// each thread its own object. The uncaught-exception handlers are only stored, never
		/// called.
		/// </summary>
		static readonly Thread current = new Thread();
		public interface IUncaughtExceptionHandler : IJavaObject { void UncaughtException(Thread t, Throwable e); }
		public static Thread CurrentThread() => current;
		public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
		public IUncaughtExceptionHandler UncaughtExceptionHandler { get; set; }
		public string Name { get; set; } = System.Threading.Thread.CurrentThread.Name ?? "main";
		public long Id => System.Threading.Thread.CurrentThread.ManagedThreadId;
		public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		public static void Exit(int status) => Environment.Exit(status);
		/// <summary>
		/// This reads environment variables, not Java system properties, so a key such as
		/// line.separator gives null here.
		/// </summary>
		public static string GetProperty(string key) => Environment.GetEnvironmentVariable(key);
		public static string Getenv(string name) => Environment.GetEnvironmentVariable(name);
		public static void Gc() => GC.Collect();
	}

	public class Process : Object
	{
		public virtual System.IO.Stream InputStream => new System.IO.MemoryStream();
		public virtual System.IO.Stream OutputStream => new System.IO.MemoryStream();
		public virtual System.IO.Stream ErrorStream => new System.IO.MemoryStream();
		public virtual int WaitFor() => 0;
		public virtual int ExitValue() => 0;
		public virtual void Destroy() { }
	}

	public class Runtime : Object
	{
		static readonly Runtime runtime = new Runtime();
		public static Runtime GetRuntime() => runtime;
		// No Android shell here: every command fails as it does for a program that is not found, but for the
		// device's log tool, logcat, whose log (the console here) keeps no prune lists or buffers to set: it ends at once.
		public Process Exec(string command) => command.Split(' ')[0] == "logcat" ? new Process()
			: throw new Java.IO.IOException("Cannot run program \"" + command + "\"");
		public Process Exec(string[] command) => Exec(string.Join(" ", command));
		/// <summary>
		/// Fixed values: FreeMemory is always 0, where Java reports real heap figures.
		/// </summary>
		public long MaxMemory() => 512L * 1024 * 1024;
		public long TotalMemory() => GC.GetTotalMemory(false);
		public long FreeMemory() => 0;
	}

	public class Class : Object
	{
		public Class(Type type) { Type = type; }
		public Type Type { get; }
		public string Name => Type.FullName;
		public string SimpleName => Type.Name;
		public static Class FromType(Type type) => new Class(type);
		public Java.Lang.Reflect.Field GetDeclaredField(string name)
		{
			// Without DeclaredOnly, public and protected inherited fields are found too, where
			// Java's getDeclaredField finds only the class's own fields. Accessible is never
			// checked, so private fields can be read without it.
			var f = Type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (f == null) throw new NoSuchFieldException(name);
			return new Java.Lang.Reflect.Field(f);
		}
	}
}

namespace Java.Lang.Reflect
{
	public class Method : Java.Lang.Object { }

	public class Field : Java.Lang.Object
	{
		readonly System.Reflection.FieldInfo field;
		internal Field(System.Reflection.FieldInfo field) { this.field = field; }
		public bool Accessible { get; set; }
		public void SetBoolean(Java.Lang.Object obj, bool value) => field.SetValue(field.IsStatic ? null : obj, value);
		public bool GetBoolean(Java.Lang.Object obj) => (bool)field.GetValue(field.IsStatic ? null : obj);
	}
}

namespace Java.IO
{
	using System;
	using System.IO;
	using Android.Runtime;

	public class IOException : Java.Lang.Exception
	{
		public IOException() { }
		public IOException(string message) : base(message) { }
		public IOException(string message, Java.Lang.Throwable cause) : base(message, cause) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException() { }
		public FileNotFoundException(string message) : base(message) { }
	}

	public interface ICloseable : IJavaObject { void Close(); }
	public interface ISerializable : IJavaObject { }

	public class File : Java.Lang.Object, ISerializable
	{
		public File(string path) { Path = path; }
		public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
		public File(File parent, string child) : this(parent?.Path, child) { }
		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
		public string CanonicalPath => AbsolutePath;
		public string Name => System.IO.Path.GetFileName(Path);
		public string Parent => System.IO.Path.GetDirectoryName(Path);
		public File ParentFile => Parent == null ? null : new File(Parent);
		public File AbsoluteFile => new File(AbsolutePath);
		public bool IsDirectory => Directory.Exists(Path);
		public bool IsFile => System.IO.File.Exists(Path);
		public bool Exists() => IsFile || IsDirectory;
		public bool CanRead() => Exists();
		public bool CanWrite() => Exists();
		public long Length() => IsFile ? new FileInfo(Path).Length : 0;
		public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;
		/// <summary>
		/// CreateDirectory also makes missing parents, so Mkdir succeeds where Java's would fail
		/// for a missing parent.
		/// </summary>
		public bool Mkdir() { if (Exists()) return false; Directory.CreateDirectory(Path); return true; }
		public bool Mkdirs() => Mkdir();
		public bool CreateNewFile() { if (Exists()) return false; System.IO.File.WriteAllBytes(Path, new byte[0]); return true; }
		public bool Delete()
		{
			if (IsFile) { System.IO.File.Delete(Path); return true; }
			// A non-empty directory throws IOException here, where Java returns false.
			if (IsDirectory) { Directory.Delete(Path); return true; }
			return false;
		}
		/// <summary>
		/// Directories are never renamed, and an existing target throws rather than returning
		/// false.
		/// </summary>
		public bool RenameTo(File dest) { if (!IsFile) return false; System.IO.File.Move(Path, dest.Path); return true; }
		public string[] List() => IsDirectory ? Array.ConvertAll(Directory.GetFileSystemEntries(Path), System.IO.Path.GetFileName) : null;
		public File[] ListFiles() => IsDirectory ? Array.ConvertAll(Directory.GetFileSystemEntries(Path), p => new File(p)) : null;
		public static File CreateTempFile(string prefix, string suffix) => CreateTempFile(prefix, suffix, null);
		public static File CreateTempFile(string prefix, string suffix, File directory)
		{
			var dir = directory?.Path ?? System.IO.Path.GetTempPath();
			Directory.CreateDirectory(dir);
			var f = new File(System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N") + (suffix ?? ".tmp")));
			f.CreateNewFile();
			return f;
		}
		public Uri ToURI() => new Uri(AbsolutePath);
		public override string ToString() => Path;
	}

	public class InputStream : Java.Lang.Object, ICloseable
	{
		protected readonly Stream stream;
		public InputStream() : this(new MemoryStream()) { }
		public InputStream(Stream stream) { this.stream = stream; }
		public virtual int Read() => stream.ReadByte();
		public virtual int Read(byte[] b) => Read(b, 0, b.Length);
		/// <summary>
		/// A zero-length read returns -1 here, where Java returns 0.
		/// </summary>
		public virtual int Read(byte[] b, int off, int len) { var n = stream.Read(b, off, len); return n == 0 ? -1 : n; }
		public virtual void Close() => stream.Dispose();
		public static implicit operator Stream(InputStream s) => s?.stream;
	}

	public class FileInputStream : InputStream
	{
		public FileInputStream(string path) : base(System.IO.File.OpenRead(path)) { }
		public FileInputStream(File file) : this(file.Path) { }
		public Java.Nio.Channels.FileChannel Channel => new Java.Nio.Channels.FileChannel(stream);
	}

	public class OutputStream : Java.Lang.Object, ICloseable
	{
		protected readonly Stream stream;
		public OutputStream() : this(new MemoryStream()) { }
		public OutputStream(Stream stream) { this.stream = stream; }
		public virtual void Write(byte[] b) => stream.Write(b, 0, b.Length);
		public virtual void Write(byte[] b, int off, int len) => stream.Write(b, off, len);
		public virtual void Write(int b) => stream.WriteByte((byte)b);
		public virtual void Flush() => stream.Flush();
		public virtual void Close() => stream.Dispose();
		public static implicit operator Stream(OutputStream s) => s?.stream;
	}

	public class DataOutputStream : OutputStream
	{
		public DataOutputStream(Stream @out) : base(@out) { }
		public void WriteBytes(string s) { foreach (var c in s) stream.WriteByte((byte)c); }
	}

	public class FileOutputStream : OutputStream
	{
		public FileOutputStream(string path) : base(System.IO.File.Create(path)) { }
		public FileOutputStream(File file) : this(file.Path) { }
		public FileOutputStream(string path, bool append) : base(append ? System.IO.File.Open(path, FileMode.Append) : System.IO.File.Create(path)) { }
		public FileOutputStream(File file, bool append) : this(file.Path, append) { }
		public Java.Nio.Channels.FileChannel Channel => new Java.Nio.Channels.FileChannel(stream);
	}

	public class ByteArrayOutputStream : OutputStream
	{
		public ByteArrayOutputStream() : base(new MemoryStream()) { }
		public ByteArrayOutputStream(int size) : base(new MemoryStream(size)) { }
		public byte[] ToByteArray() => ((MemoryStream)stream).ToArray();
		public int Size() => (int)stream.Length;
	}
}

namespace Java.Net
{
	public class Socket : Java.Lang.Object { }

	public class URL : Java.Lang.Object
	{
		public URL(string spec) { Spec = spec; var u = new System.Uri(spec); Host = u.Host; Port = u.IsDefaultPort ? -1 : u.Port; Protocol = u.Scheme; Path = u.AbsolutePath; }
		public string Spec { get; }
		public string Host { get; }
		public int Port { get; }
		public string Protocol { get; }
		public string Path { get; }
		public string Authority => new System.Uri(Spec).Authority;
		/// <summary>
		/// Query gives "" when there is none, where Java gives null. An explicit default port such
		/// as :80 gives Port -1, where Java gives 80.
		/// </summary>
		public string Query => new System.Uri(Spec).Query.TrimStart('?');
		public override string ToString() => Spec;
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language) { Language = language; }
		public Locale(string language, string country) { Language = language; Country = country; }
		public string Language { get; }
		public string Country { get; } = "";
		public static Locale Default { get; set; } = new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
		public static Locale German => new Locale("de", "DE");
		public static Locale English => new Locale("en");
		public static Locale Us => new Locale("en", "US");
		public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
	}

	public sealed class UUID : Java.Lang.Object
	{
		readonly System.Guid guid;
		UUID(System.Guid guid) { this.guid = guid; }
		public static UUID FromString(string name) => new UUID(System.Guid.Parse(name));
		public static UUID RandomUUID() => new UUID(System.Guid.NewGuid());
		public override string ToString() => guid.ToString();
	}
}

namespace Java.Nio
{
	public class ByteBuffer : Java.Lang.Object
	{
		readonly byte[] data;
		public ByteBuffer(byte[] data) { this.data = data; }
		public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);
		public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);
		public int Remaining() => data.Length;
		public int Capacity() => data.Length;
		/// <summary>
		/// The position never moves, Remaining is always the full length, and a longer dst is only
		/// partly filled, where Java throws BufferUnderflowException.
		/// </summary>
		public ByteBuffer Get(byte[] dst) { System.Array.Copy(data, dst, System.Math.Min(dst.Length, data.Length)); return this; }
		public byte[] ToArray() => data;
	}
}

namespace Java.Nio.Channels
{
	public class FileChannel : Java.Lang.Object
	{
		readonly System.IO.Stream stream;
		internal FileChannel(System.IO.Stream stream) { this.stream = stream; }
		public long Size() => stream.Length;
		public long Position() => stream.Position;
		public long TransferTo(long position, long count, FileChannel target)
		{
			// This moves the source stream's position, whereas Java's transferTo leaves the
			// channel position unchanged.
			stream.Position = position;
			var buffer = new byte[81920];
			long done = 0;
			while (done < count)
			{
				var n = stream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, count - done));
				if (n <= 0) break;
				target.stream.Write(buffer, 0, n);
				done += n;
			}
			target.stream.Flush();
			return done;
		}
		public void Close() => stream.Dispose();
	}
}
