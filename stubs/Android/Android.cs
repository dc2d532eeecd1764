// STAND-IN, not the Android SDK. Android is the host program of 008_MOT, 009_EvviRel and 010_EvveTraDroid and is
// not rebuilt here; Mono.Android, the AndroidX bindings, Java.*, Javax.*, Xamarin.Android.Net and the Android-only
// libraries these parts call (ZXing.Net.Mobile's camera classes, FastAndroidCamera, UsbSerial) are not served.
// This project holds only the types and members that those parts call, with the same namespaces and signatures,
// written from their calls. It does no more than lets their code run: a View keeps its children and properties,
// a Bundle its values, an Intent its extras, a Context hands out the stand-in services, a layout is inflated from
// the part's layout files; devices (camera, NFC, Bluetooth, USB, GPS, telephony, speech) are absent.
namespace Android.Runtime
{
	using System;

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2, DoNotRegister = 16 }

	public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; }
		public string Name { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } }

	public static class CharSequence
	{
		public static Java.Lang.ICharSequence[] ArrayFromStringArray(string[] val)
		{
			if (val == null) return null;
			var r = new Java.Lang.ICharSequence[val.Length];
			for (int i = 0; i < val.Length; i++) r[i] = new Java.Lang.String(val[i]);
			return r;
		}
	}

	public static class Extensions
	{
		public static T JavaCast<T>(this IJavaObject instance) where T : class => instance as T;
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public Exception Exception { get; set; }
		public bool Handled { get; set; }
	}
}

namespace Java.Interop
{
	using System;

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

}
