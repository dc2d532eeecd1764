// Stand-in (see Android.cs): Android.Util, Text, Animation, Net, Locations, Media, Telephony, Bluetooth, Nfc,
// Hardware, Speech, Provider, Database. Devices are absent: no location fix, no radio, no NFC tag, no camera.
namespace Android.Util
{
	using System;
	using Android.Runtime;

	public interface IAttributeSet : IJavaObject { int AttributeCount { get; } string GetAttributeValue(string ns, string name); }

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 1f;
		public float ScaledDensity { get; set; } = 1f;
		public Android.Util.DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
		public int WidthPixels { get; set; } = 1280;
		public int HeightPixels { get; set; } = 800;
		public float Xdpi { get; set; } = 160;
		public float Ydpi { get; set; } = 160;
		/// <summary>
		/// Empty in this stub, so the fields keep their current values; Android resets them to the
		/// device defaults.
		/// </summary>
		public void SetToDefaults() { }
		internal void CopyFrom(DisplayMetrics o) { Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi; WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
	}

	public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}
	}

	/// <summary>The device log: written to standard error.</summary>
	public static class Log
	{
		static int Write(string level, string tag, string msg) { Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);
		public static int Verbose(string tag, string msg) => Write("V", tag, msg);
		public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
		public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
		public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
		public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
		public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr);
		/// <summary>
		/// Always true in this stub, for any tag and level; Android by default reports only Info
		/// and above as loggable.
		/// </summary>
		public static bool IsLoggable(string tag, LogPriority level) => true;
	}

	public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

	public static class Base64
	{
		/// <summary>
		/// Flags are ignored in this stub. UrlSafe text and text without padding make Convert throw
		/// a FormatException, while Android decodes both.
		/// </summary>
		public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
		/// <summary>
		/// Flags are ignored in this stub: output is always one padded line in the standard
		/// alphabet. Android's Default flag wraps lines every 76 characters, and its NoWrap,
		/// NoPadding and UrlSafe flags change the output.
		/// </summary>
		public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
	}

	[Flags] public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8 }

	public class Size : Java.Lang.Object
	{
		public Size(int width, int height) { Width = width; Height = height; }
		public int Width { get; }
		public int Height { get; }
	}

	public class SparseArray : Java.Lang.Object { }
}

namespace Android.Text
{
	using System;
	using Android.Runtime;

	[Flags]
	public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextVariationPassword = 128, TextVariationEmailAddress = 32, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288, NumberFlagDecimal = 8192, NumberFlagSigned = 4096, TextVariationVisiblePassword = 144 }

	public interface ISpanned : Java.Lang.ICharSequence { }

	public interface IInputFilter : IJavaObject
	{
		Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}
	public interface IEditable : Java.Lang.ICharSequence { }
	public interface ITextWatcher : IJavaObject { }

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
		public Java.Lang.ICharSequence Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; }
	}

	public static class TextUtils
	{
		public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
		public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
	}

	public static class Html
	{
		/// <summary>
		/// Strips anything shaped like a tag and keeps the rest as plain text. Entities such as
		/// &amp;amp; stay undecoded, br gives no newline and no styling spans are kept, unlike
		/// Android.
		/// </summary>
		public static ISpanned FromHtml(string source) => new Spanned(System.Text.RegularExpressions.Regex.Replace(source ?? "", "<[^>]*>", ""));
		public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
		sealed class Spanned : Java.Lang.Object, ISpanned
		{
			readonly string s;
			public Spanned(string s) { this.s = s; }
			public char CharAt(int index) => s[index];
			public int Length() => s.Length;
			public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(s.Substring(start, end - start));
			public override string ToString() => s;
			public System.Collections.Generic.IEnumerator<char> GetEnumerator() => s.GetEnumerator();
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => s.GetEnumerator();
		}
	}

	public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
}

namespace Android.Text.Method
{
	public interface IMovementMethod : Android.Runtime.IJavaObject { }
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { public static IMovementMethod Instance { get; } = new LinkMovementMethod(); }
	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}

namespace Android.Text.Util
{
	using System;

	[Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

	public static class Linkify
	{
		/// <summary>
		/// Never adds a link and always returns false; Android turns matches into clickable spans
		/// and returns true when it found any.
		/// </summary>
		public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask) => false;
	}
}

namespace Android.Animation
{
	using System;

	public class LayoutTransition : Java.Lang.Object
	{
		public const int Appearing = 2;
		public const int Disappearing = 3;
		public const int ChangeAppearing = 0;
		public const int ChangeDisappearing = 1;
		public const int Changing = 4;
		public void SetDuration(long duration) { }
		public void SetDuration(int transitionType, long duration) { }
		public void EnableTransitionType(int transitionType) { }
		public void DisableTransitionType(int transitionType) { }
		public void SetAnimateParentHierarchy(bool animateParentHierarchy) { }
	}

	/// <summary>
	/// Start does nothing in this stub, so no animation runs.
	/// </summary>
	public class Animator : Java.Lang.Object { public virtual void Start() { } public virtual void Cancel() { } }
	public class ValueAnimator : Animator { }
	public class ObjectAnimator : ValueAnimator { }
}

namespace Android.Net
{
	using System;
	using Android.Runtime;

	/// <summary>A URI; file URIs map to paths.</summary>
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		/// <summary>
		/// A null string gives null here; Android throws a NullPointerException.
		/// </summary>
		public static Uri Parse(string uriString) => uriString == null ? null : new StringUri(uriString);
		public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);
		public static Uri FromParts(string scheme, string ssp, string fragment) => new StringUri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
		/// <summary>
		/// Works on the whole text, so a base URI with a query or fragment gets the segment after
		/// that part rather than after its path.
		/// </summary>
		public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => Parse(baseUri.ToString().TrimEnd('/') + "/" + pathSegment);
		public static readonly Uri Empty = new StringUri("");
		public abstract string Scheme { get; }
		public abstract string Path { get; }
		public abstract string Host { get; }
		public abstract int Port { get; }
		public abstract string Query { get; }
		public abstract string Fragment { get; }
		public abstract string LastPathSegment { get; }
		public abstract string EncodedPath { get; }
		public abstract string Authority { get; }
		/// <summary>
		/// Unlike Android, a '+' stays a '+' instead of becoming a space, and a key with no '=' (as
		/// in "a&amp;b=1" asked for "a") gives null where Android gives an empty string.
		/// </summary>
		public string GetQueryParameter(string key)
		{
			foreach (var kv in (Query ?? "").Split('&'))
			{
				var i = kv.IndexOf('=');
				if (i > 0 && System.Uri.UnescapeDataString(kv.Substring(0, i)) == key) return System.Uri.UnescapeDataString(kv.Substring(i + 1));
			}
			return null;
		}
		public static string Encode(string s) => System.Uri.EscapeDataString(s);
		public static string Decode(string s) => System.Uri.UnescapeDataString(s);
		public Builder BuildUpon() => new Builder(ToString());

		public class Builder : Java.Lang.Object
		{
			string value;
			public Builder() { value = ""; }
			internal Builder(string v) { value = v; }
			public Builder Scheme(string scheme) { value = scheme + "://" + value; return this; }
			public Builder AppendPath(string newSegment) { value = value.TrimEnd('/') + "/" + Encode(newSegment); return this; }
			public Builder AppendQueryParameter(string key, string v) { value += (value.Contains("?") ? "&" : "?") + Encode(key) + "=" + Encode(v); return this; }
			public Uri Build() => Parse(value);
		}

		sealed class StringUri : Uri
		{
			readonly string s;
			readonly System.Uri u;
			public StringUri(string s) { this.s = s; System.Uri.TryCreate(s, UriKind.Absolute, out u); }
			public override string Scheme => u?.Scheme ?? (s.Contains(":") ? s.Substring(0, s.IndexOf(':')) : null);
			/// <summary>
			/// When the text does not parse as an absolute URI, the whole text, query and fragment
			/// included, becomes the Path, and Host, Query and Fragment are null. Android splits
			/// relative URIs into these parts too.
			/// </summary>
			public override string Path => u == null ? s : u.IsFile ? u.LocalPath : System.Uri.UnescapeDataString(u.AbsolutePath);
			public override string Host => u?.Host;
			public override int Port => u == null || u.IsDefaultPort ? -1 : u.Port;
			public override string Query => u == null || u.Query.Length == 0 ? null : u.Query.Substring(1);
			public override string Fragment => u == null || u.Fragment.Length == 0 ? null : u.Fragment.Substring(1);
			public override string LastPathSegment { get { var p = Path?.TrimEnd('/'); return p == null ? null : p.Substring(p.LastIndexOf('/') + 1); } }
			public override string EncodedPath => u?.AbsolutePath;
			public override string Authority => u?.Authority;
			public override string ToString() => s;
			public override bool Equals(object obj) => obj is StringUri o && o.s == s;
			public override int GetHashCode() => s.GetHashCode();
		}
	}

	public enum TransportType { Cellular = 0, Wifi = 1, Bluetooth = 2, Ethernet = 3, Vpn = 4 }
	public enum NetCapability { Internet = 12, Validated = 16, NotMetered = 11 }
	public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

	public class Network : Java.Lang.Object { }

	public class NetworkCapabilities : Java.Lang.Object
	{
		public bool HasTransport(TransportType transportType) => transportType == TransportType.Ethernet;
		/// <summary>
		/// Reports every capability as present, for any value.
		/// </summary>
		public bool HasCapability(NetCapability capability) => true;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
		public bool IsConnectedOrConnecting => true;
		public bool IsAvailable => true;
		public ConnectivityType Type => ConnectivityType.Ethernet;
		public string TypeName => "ETHERNET";
	}

	public class NetworkRequest : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder AddTransportType(TransportType transportType) => this;
			public Builder AddCapability(NetCapability capability) => this;
			public NetworkRequest Build() => new NetworkRequest();
		}
	}

	/// <summary>The machine's network: one connection, always up.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
		static readonly Network network = new Network();
		public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
		public Network ActiveNetwork => network;
		public NetworkCapabilities GetNetworkCapabilities(Network network) => new NetworkCapabilities();
		public NetworkInfo GetNetworkInfo(Network network) => new NetworkInfo();
		public Network[] GetAllNetworks() => new[] { network };
		/// <summary>
		/// The callback gets OnAvailable at once, on the caller's thread, before this returns.
		/// Android delivers it later on its own callback thread.
		/// </summary>
		public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback networkCallback) => networkCallback.OnAvailable(network);
		public void RegisterDefaultNetworkCallback(NetworkCallback networkCallback) => networkCallback.OnAvailable(network);
		public void UnregisterNetworkCallback(NetworkCallback networkCallback) { }

		public class NetworkCallback : Java.Lang.Object
		{
			public virtual void OnAvailable(Network network) { }
			public virtual void OnLost(Network network) { }
			public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities) { }
			public virtual void OnUnavailable() { }
		}
	}
}

namespace Android.Net.Wifi
{
	public class WifiManager : Java.Lang.Object
	{
		public bool IsWifiEnabled => false;
		public WifiInfo ConnectionInfo => new WifiInfo();
		/// <summary>
		/// Always 0, whatever the rssi and level count.
		/// </summary>
		public static int CalculateSignalLevel(int rssi, int numLevels) => 0;
	}

	public class WifiInfo : Java.Lang.Object
	{
		public int Rssi => -127;
		public string SSID => "<unknown ssid>";
		public string MacAddress => "02:00:00:00:00:00";
		public int LinkSpeed => 0;
	}
}

namespace Android.Locations
{
	using System;
	using System.Collections.Generic;
	using Android.OS;
	using Android.Runtime;

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
	public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2, Low = 1, Medium = 2, High = 3 }
	public enum Power { NoRequirement = 0, Low = 1, Medium = 2, High = 3 }

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public float Accuracy { get; set; }
		public float Bearing { get; set; }
		public float Speed { get; set; }
		public long Time { get; set; }
		/// <summary>
		/// These flags are computed from the values: setting Accuracy to 0 still makes HasAccuracy
		/// false. Android keeps a separate flag that any setter call turns on.
		/// </summary>
		public bool HasAccuracy => Accuracy > 0;
		public bool HasAltitude => Altitude != 0;
		public bool HasBearing => Bearing != 0;
		public bool HasSpeed => Speed != 0;
		public bool IsFromMockProvider => false;
		public bool IsMock => false;
		public Bundle Extras { get; set; }
		/// <summary>
		/// Haversine on a sphere of radius 6371000 m. One degree of latitude from the equator gives
		/// about 111195 m, while Android's ellipsoid formula gives about 110574 m.
		/// </summary>
		public float DistanceTo(Location dest)
		{
			var r = 6371000.0;
			var dLat = (dest.Latitude - Latitude) * Math.PI / 180;
			var dLon = (dest.Longitude - Longitude) * Math.PI / 180;
			var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Latitude * Math.PI / 180) * Math.Cos(dest.Latitude * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return (float)(r * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
		}
	}

	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
	}

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
		public bool AltitudeRequired { get; set; }
		public bool BearingRequired { get; set; }
		public bool SpeedRequired { get; set; }
		public bool CostAllowed { get; set; }
		public Accuracy HorizontalAccuracy { get; set; }
	}

	/// <summary>No location hardware: providers are listed but disabled and give no fix.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string PassiveProvider = "passive";
		public const string FusedProvider = "fused";
		public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";
		readonly List<ILocationListener> listeners = new List<ILocationListener>();
		public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };
		public IList<string> GetProviders(bool enabledOnly) => enabledOnly ? new List<string>() : AllProviders;
		public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => GetProviders(enabledOnly);
		public string GetBestProvider(Criteria criteria, bool enabledOnly) => enabledOnly ? null : GpsProvider;
		public bool IsProviderEnabled(string provider) => false;
		public bool IsLocationEnabled => false;
		public Location GetLastKnownLocation(string provider) => null;
		/// <summary>
		/// Listeners are stored here but never called, so no fix ever arrives.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) { lock (listeners) listeners.Add(listener); }
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener, Looper looper) => RequestLocationUpdates(provider, minTime, minDistance, listener);
		public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper) => RequestLocationUpdates(provider, 0, 0, listener);
		public void RequestSingleUpdate(Criteria criteria, ILocationListener listener, Looper looper) => RequestLocationUpdates(null, 0, 0, listener);
		public void RemoveUpdates(ILocationListener listener) { lock (listeners) listeners.Remove(listener); }
	}

	public class Address : Java.Lang.Object
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string GetAddressLine(int index) => null;
		public int MaxAddressLineIndex => -1;
	}

	public class Geocoder : Java.Lang.Object
	{
		public Geocoder(Android.Content.Context context) { }
		public static bool IsPresent => false;
		public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
		public IList<Address> GetFromLocationName(string locationName, int maxResults) => new List<Address>();
	}
}

namespace Android.Media
{
	using System;
	using Android.Content;

	public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5, Dtmf = 8 }
	public enum RingerMode { Silent = 0, Vibrate = 1, Normal = 2 }
	public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }
	public enum AudioUsageKind { Unknown = 0, Media = 1, Alarm = 4, Notification = 5, NotificationRingtone = 6 }
	public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }
	[Flags] public enum VolumeNotificationFlags { ShowUi = 1, PlaySound = 4 }
	public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

	/// <summary>No sound hardware: volumes are kept, nothing plays.</summary>
	public class AudioManager : Java.Lang.Object
	{
		readonly System.Collections.Generic.Dictionary<Stream, int> volumes = new System.Collections.Generic.Dictionary<Stream, int>();
		public RingerMode RingerMode { get; set; } = RingerMode.Normal;
		public bool SpeakerphoneOn { get; set; }
		public bool MicrophoneMute { get; set; }
		public bool IsMusicActive => false;
		/// <summary>
		/// Streams that were never set read 7 and every stream has maximum 15. Set values are kept
		/// as given and not clamped, so setting 20 reads back 20; Android clamps to the stream's
		/// range.
		/// </summary>
		public int GetStreamVolume(Stream streamType) => volumes.TryGetValue(streamType, out var v) ? v : 7;
		public int GetStreamMaxVolume(Stream streamType) => 15;
		public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) => volumes[streamType] = index;
		public void SetStreamVolume(Stream streamType, int index, int flags) => volumes[streamType] = index;
	}

	public class AudioAttributes : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			public Builder SetUsage(AudioUsageKind usage) => this;
			public Builder SetContentType(AudioContentType contentType) => this;
			public Builder SetLegacyStreamType(Stream streamType) => this;
			public AudioAttributes Build() => new AudioAttributes();
		}
	}

	public class MediaPlayer : Java.Lang.Object
	{
		public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
		public static MediaPlayer Create(Context context, Android.Net.Uri uri) => new MediaPlayer();
		public bool IsPlaying { get; private set; }
		public bool Looping { get; set; }
		public int Duration => 0;
		public int CurrentPosition => 0;
		public event EventHandler Completion;
		public void SetAudioStreamType(Stream streamtype) { }
		public void SetAudioAttributes(AudioAttributes attributes) { }
		public void SetDataSource(string path) { }
		public void SetDataSource(Context context, Android.Net.Uri uri) { }
		public void SetVolume(float leftVolume, float rightVolume) { }
		public void Prepare() { }
		/// <summary>
		/// Nothing plays: IsPlaying stays false and Completion is raised at once, on the caller's
		/// thread and even with Looping on. Android raises it when playback ends.
		/// </summary>
		public void Start() { IsPlaying = false; Completion?.Invoke(this, EventArgs.Empty); }
		public void Stop() => IsPlaying = false;
		public void Pause() => IsPlaying = false;
		public void Reset() { }
		public void Release() { }
		public void SeekTo(int msec) { }
	}

	public class Ringtone : Java.Lang.Object
	{
		public bool IsPlaying { get; private set; }
		public Stream StreamType { get; set; }
		public AudioAttributes AudioAttributes { get; set; }
		public bool Looping { get; set; }
		public void Play() { }
		public void Stop() { }
	}

	public static class RingtoneManager
	{
		/// <summary>
		/// Every type gives the notification sound URI, while Android gives separate defaults for
		/// ringtones and alarms.
		/// </summary>
		public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
		public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone();
	}

	public class ToneGenerator : Java.Lang.Object
	{
		public ToneGenerator(Stream streamType, int volume) { }
		public bool StartTone(Tone toneType, int durationMs) => false;
		public void Release() { }
	}

	public enum Tone { PropBeep = 24, PropAck = 25, PropNack = 26, CdmaAlertCallGuard = 93 }

	public enum ThumbnailKind { MiniKind = 1, FullScreenKind = 2, MicroKind = 3 }

	/// <summary>No video decoder here: no thumbnail can be made from a video.</summary>
	public static class ThumbnailUtils
	{
		public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) => null;
	}

	public class MediaRecorder : Java.Lang.Object
	{
		public void Release() { }
	}

	public class MediaScannerConnection : Java.Lang.Object
	{
		/// <summary>
		/// The callback is never called.
		/// </summary>
		public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback) { }
		public interface IOnScanCompletedListener : Android.Runtime.IJavaObject { void OnScanCompleted(string path, Android.Net.Uri uri); }
	}

	/// <summary>Reads and writes the attributes it is given; JPEG files here carry none beyond what was set.</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		public const string TagGpsLatitude = "GPSLatitude";
		public const string TagGpsLongitude = "GPSLongitude";
		public const string TagGpsLatitudeRef = "GPSLatitudeRef";
		public const string TagGpsLongitudeRef = "GPSLongitudeRef";
		public const string TagDatetime = "DateTime";
		readonly System.Collections.Generic.Dictionary<string, string> attributes = new System.Collections.Generic.Dictionary<string, string>();
		public ExifInterface(string filename) { FileName = filename; }
		/// <summary>
		/// The stream is not read and FileName stays null.
		/// </summary>
		public ExifInterface(System.IO.Stream inputStream) { }
		public string FileName { get; }
		public string GetAttribute(string tag) => attributes.TryGetValue(tag, out var v) ? v : null;
		public int GetAttributeInt(string tag, int defaultValue) => int.TryParse(GetAttribute(tag), out var v) ? v : defaultValue;
		public double GetAttributeDouble(string tag, double defaultValue) => double.TryParse(GetAttribute(tag), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
		public void SetAttribute(string tag, string value) => attributes[tag] = value;
		/// <summary>
		/// Nothing is written to the file.
		/// </summary>
		public void SaveAttributes() { }
		public bool GetLatLong(float[] output) => false;
	}
}

namespace Android.Telephony
{
	using System;
	using System.Collections.Generic;

	public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }
	public enum DataConnectionStatus { Disconnected = 0, Connecting = 1, Connected = 2, Suspended = 3 }
	public enum NetworkType { Unknown = 0, Gprs = 1, Edge = 2, Umts = 3, Cdma = 4, Evdo0 = 5, EvdoA = 6, OneXrtt = 7, Hsdpa = 8, Hsupa = 9, Hspa = 10, Iden = 11, EvdoB = 12, Lte = 13, Ehrpd = 14, Hspap = 15, Gsm = 16, TdScdma = 17, Iwlan = 18, Nr = 20 }
	[Flags] public enum PhoneStateListenerFlags { None = 0, ServiceState = 1, SignalStrength = 2, MessageWaitingIndicator = 4, CallForwardingIndicator = 8, CellLocation = 16, CallState = 32, DataConnectionState = 64, DataActivity = 128, SignalStrengths = 256 }
	public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }
	public enum SimState { Unknown = 0, Absent = 1, Ready = 5 }

	public class SignalStrength : Java.Lang.Object
	{
		public int GsmSignalStrength => 99;
		public int Level => 0;
		public bool IsGsm => true;
		public int CdmaDbm => -120;
		public int EvdoDbm => -120;
		public int GsmBitErrorRate => 99;
		public int CdmaEcio => -160;
		public int EvdoEcio => -160;
		public int EvdoSnr => -1;
		public IList<CellSignalStrength> CellSignalStrengths => new List<CellSignalStrength>();
	}

	public abstract class CellSignalStrength : Java.Lang.Object
	{
		public abstract int Level { get; }
		public abstract int Dbm { get; }
		public abstract int AsuLevel { get; }
	}

	public class ServiceState : Java.Lang.Object
	{
		public const int StateInService = 0;
		public const int StateOutOfService = 1;
		public const int StateEmergencyOnly = 2;
		public const int StatePowerOff = 3;
		public int State => StatePowerOff;
		public string OperatorAlphaLong => null;
		public bool Roaming => false;
	}

	public class PhoneStateListener : Java.Lang.Object
	{
		public virtual void OnCallStateChanged(CallState state, string phoneNumber) { }
		public virtual void OnDataConnectionStateChanged(DataConnectionStatus state) { }
		public virtual void OnDataConnectionStateChanged(DataConnectionStatus state, NetworkType networkType) { }
		public virtual void OnServiceStateChanged(ServiceState serviceState) { }
		public virtual void OnSignalStrengthsChanged(SignalStrength signalStrength) { }
	}

	/// <summary>No telephony hardware: no SIM, no network, no listeners called.</summary>
	public class TelephonyManager : Java.Lang.Object
	{
		/// <summary>
		/// Ignored: no listener is ever called.
		/// </summary>
		public void Listen(PhoneStateListener listener, PhoneStateListenerFlags events) { }
		public NetworkType NetworkType => NetworkType.Unknown;
		public NetworkType DataNetworkType => NetworkType.Unknown;
		public PhoneType PhoneType => PhoneType.None;
		public SimState SimState => SimState.Absent;
		public string NetworkOperatorName => "";
		public string NetworkOperator => "";
		public string SimOperatorName => "";
		public string DeviceId => null;
		public string Line1Number => null;
		public string SimSerialNumber => null;
		public string SubscriberId => null;
		public bool IsNetworkRoaming => false;
		public DataConnectionStatus DataState => DataConnectionStatus.Disconnected;
		public CallState CallState => CallState.Idle;
		public string GetImei(int slotIndex) => null;
	}
}

namespace Android.Bluetooth
{
	using System.Collections.Generic;

	public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

	/// <summary>No Bluetooth adapter here.</summary>
	public class BluetoothAdapter : Java.Lang.Object
	{
		public static BluetoothAdapter DefaultAdapter => null;
		public bool IsEnabled => false;
		public ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice>();
		public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice(address);
		public bool CancelDiscovery() => false;
		public bool StartDiscovery() => false;
		public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
	}

	public class BluetoothDevice : Java.Lang.Object
	{
		internal BluetoothDevice(string address) { Address = address; }
		public string Address { get; }
		public string Name => null;
		public Bond BondState => Bond.None;
		public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket();
		public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket();
		public const string ActionFound = "android.bluetooth.device.action.FOUND";
		public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
	}

	public class BluetoothSocket : Java.Lang.Object
	{
		public bool IsConnected { get; private set; }
		public void Connect() => throw new Java.IO.IOException("No Bluetooth device");
		/// <summary>
		/// Runs Connect on the thread pool, so the task always faults with the IOException.
		/// </summary>
		public System.Threading.Tasks.Task ConnectAsync() => System.Threading.Tasks.Task.Run(() => Connect());
		public System.IO.Stream InputStream => System.IO.Stream.Null;
		public System.IO.Stream OutputStream => System.IO.Stream.Null;
		public void Close() => IsConnected = false;
		public BluetoothDevice RemoteDevice => null;
	}

	public class BluetoothManager : Java.Lang.Object { public BluetoothAdapter Adapter => null; }
}

namespace Android.Nfc
{
	using Android.App;
	using Android.Content;

	public class Tag : Java.Lang.Object, Android.OS.IParcelable
	{
		public byte[] GetId() => new byte[0];
		public string[] GetTechList() => new string[0];
	}

	public class NdefRecord : Java.Lang.Object
	{
		public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload) { Tnf = tnf; this.type = type; this.id = id; this.payload = payload; }
		readonly byte[] type, id, payload;
		public short Tnf { get; }
		public byte[] GetTypeInfo() => type;
		public byte[] GetId() => id;
		public byte[] GetPayload() => payload;
		public const short TnfWellKnown = 1;
		public const short TnfMimeMedia = 2;
		public static byte[] RtdText => new byte[] { (byte)'T' };
		public string ToMimeType() => null;
		public static NdefRecord CreateMime(string mimeType, byte[] mimeData) => new NdefRecord(TnfMimeMedia, System.Text.Encoding.ASCII.GetBytes(mimeType), new byte[0], mimeData);
		/// <summary>
		/// The payload here is only the UTF-8 text and languageCode is ignored. Android starts the
		/// payload with a status byte and the language code.
		/// </summary>
		public static NdefRecord CreateTextRecord(string languageCode, string text) => new NdefRecord(TnfWellKnown, RtdText, new byte[0], System.Text.Encoding.UTF8.GetBytes(text));
	}

	public class NdefMessage : Java.Lang.Object, Android.OS.IParcelable
	{
		public NdefMessage(NdefRecord[] records) { Records = records; }
		/// <summary>
		/// Only the first record is kept and the params records are dropped; Android keeps all of
		/// them.
		/// </summary>
		public NdefMessage(NdefRecord record, params NdefRecord[] records) { Records = new[] { record }; }
		public NdefRecord[] Records { get; }
		public NdefRecord[] GetRecords() => Records;
		/// <summary>
		/// Always empty here; Android gives the encoded message.
		/// </summary>
		public byte[] ToByteArray() => new byte[0];
	}

	/// <summary>No NFC hardware: there is no default adapter.</summary>
	public sealed class NfcAdapter : Java.Lang.Object
	{
		public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
		public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
		public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
		public const string ActionAdapterStateChanged = "android.nfc.action.ADAPTER_STATE_CHANGED";
		public const string ExtraId = "android.nfc.extra.ID";
		public const string ExtraNdefMessages = "android.nfc.extra.NDEF_MESSAGES";
		public const string ExtraTag = "android.nfc.extra.TAG";
		public const string ExtraAdapterState = "android.nfc.extra.ADAPTER_STATE";
		public const int StateOff = 1;
		public const int StateTurningOn = 2;
		public const int StateOn = 3;
		public const int StateTurningOff = 4;
		NfcAdapter() { }
		public static NfcAdapter GetDefaultAdapter(Context context) => null;
		public bool IsEnabled => false;
		public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists) { }
		public void DisableForegroundDispatch(Activity activity) { }
	}

	public class NfcManager : Java.Lang.Object { public NfcAdapter DefaultAdapter => null; }
}

namespace Android.Nfc.Tech
{
	public class Ndef : Java.Lang.Object
	{
		public static Ndef Get(Android.Nfc.Tag tag) => null;
		public void Connect() => throw new Java.IO.IOException("No NFC tag");
		public void Close() { }
		public bool IsConnected => false;
		public bool IsWritable => false;
		public int MaxSize => 0;
		public string Type => null;
		public Android.Nfc.NdefMessage NdefMessage => null;
		public Android.Nfc.NdefMessage CachedNdefMessage => null;
		public void WriteNdefMessage(Android.Nfc.NdefMessage msg) => throw new Java.IO.IOException("No NFC tag");
	}

	public class NdefFormatable : Java.Lang.Object { public static NdefFormatable Get(Android.Nfc.Tag tag) => null; }
	public class IsoDep : Java.Lang.Object { public static IsoDep Get(Android.Nfc.Tag tag) => null; }
	public class MifareClassic : Java.Lang.Object { public static MifareClassic Get(Android.Nfc.Tag tag) => null; }
	public class MifareUltralight : Java.Lang.Object { public static MifareUltralight Get(Android.Nfc.Tag tag) => null; }
	public class NfcA : Java.Lang.Object { public static NfcA Get(Android.Nfc.Tag tag) => null; }

	public class NfcV : Java.Lang.Object
	{
		public static NfcV Get(Android.Nfc.Tag tag) => null;
		public bool IsConnected => false;
		public void Connect() => throw new Java.IO.IOException("No NFC tag");
		public void Close() { }
		public byte[] Transceive(byte[] data) => throw new Java.IO.IOException("No NFC tag");
		public int MaxTransceiveLength => 0;
	}
}

namespace Android.Nfc.CardEmulators
{
	public abstract class HostApduService : Android.App.Service { }
}

namespace Android.Hardware
{
	using System;
	using System.Collections.Generic;

	/// <summary>The old camera API. No camera here: Open fails as on a device without one.</summary>
	public class Camera : Java.Lang.Object
	{
		public static int NumberOfCameras => 0;
		public static Camera Open() => throw new Java.Lang.RuntimeException("Fail to connect to camera service");
		public static Camera Open(int cameraId) => Open();
		public Parameters GetParameters() => new Parameters();
		public void SetParameters(Parameters @params) { }
		public void StartPreview() { }
		public void StopPreview() { }
		public void Release() { }
		/// <summary>
		/// The callback gets false at once, on the caller's thread.
		/// </summary>
		public void AutoFocus(IAutoFocusCallback cb) => cb?.OnAutoFocus(false, this);
		public void CancelAutoFocus() { }
		public void SetPreviewTexture(Android.Graphics.SurfaceTexture surfaceTexture) { }
		public void SetDisplayOrientation(int degrees) { }

		public interface IAutoFocusCallback : Android.Runtime.IJavaObject { void OnAutoFocus(bool success, Camera camera); }
		public interface IPreviewCallback : Android.Runtime.IJavaObject { void OnPreviewFrame(byte[] data, Camera camera); }

		public class Parameters : Java.Lang.Object
		{
			public const string FlashModeOff = "off";
			public const string FlashModeOn = "on";
			public const string FlashModeTorch = "torch";
			public const string FlashModeAuto = "auto";
			public const string FocusModeAuto = "auto";
			public const string FocusModeContinuousPicture = "continuous-picture";
			public IList<string> SupportedFlashModes => null;
			public IList<string> SupportedFocusModes => new List<string>();
			public string FlashMode { get; set; } = FlashModeOff;
			public string FocusMode { get; set; } = FocusModeAuto;
		}
	}

	public class SensorManager : Java.Lang.Object { }
}

namespace Android.Hardware.Biometrics
{
	using System;
	using Android.Content;

	public class BiometricPrompt : Java.Lang.Object
	{
		public const int BiometricErrorHwNotPresent = 12;
		public class CryptoObject : Java.Lang.Object
		{
			public CryptoObject(Javax.Crypto.Cipher cipher) { Cipher = cipher; }
			public Javax.Crypto.Cipher Cipher { get; }
		}
		public abstract class AuthenticationCallback : Java.Lang.Object
		{
			public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString) { }
			public virtual void OnAuthenticationFailed() { }
			public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
		}
		public class AuthenticationResult : Java.Lang.Object { public CryptoObject CryptoObject { get; internal set; } }
		/// <summary>No biometric hardware: every request ends in the hardware-not-present error.</summary>
		public void Authenticate(CryptoObject crypto, Android.OS.CancellationSignal cancel, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) =>
			callback.OnAuthenticationError(BiometricErrorHwNotPresent, new Java.Lang.String("No biometric hardware"));
	}

	public class BiometricManager : Java.Lang.Object
	{
		public const int BiometricErrorNoHardware = 12;
		public int CanAuthenticate() => BiometricErrorNoHardware;
	}
}

namespace Java.Util.Concurrent
{
	public interface IExecutor : Android.Runtime.IJavaObject { void Execute(Java.Lang.IRunnable command); }
}

namespace Android.Speech.Tts
{
	using System;
	using System.Collections.Generic;
	using Android.Content;

	public enum OperationResult { Error = -1, Success = 0, Stopped = -2 }
	public enum LanguageAvailableResult { MissingData = -1, NotSupported = -2, Available = 0, CountryAvailable = 1, CountryVarAvailable = 2 }
	public enum QueueMode { Flush = 0, Add = 1 }

	/// <summary>No speech engine: initialisation reports an error, and nothing is spoken.</summary>
	public class TextToSpeech : Java.Lang.Object
	{
		/// <summary>
		/// The listener gets Error later, through the posted message, not from inside the
		/// constructor.
		/// </summary>
		public TextToSpeech(Context context, IOnInitListener listener) { new Android.OS.Handler().Post(() => listener?.OnInit(OperationResult.Error)); }
		public interface IOnInitListener : Android.Runtime.IJavaObject { void OnInit(OperationResult status); }
		public bool IsSpeaking => false;
		public Java.Util.Locale Language { get; private set; }
		public LanguageAvailableResult SetLanguage(Java.Util.Locale loc) { Language = loc; return LanguageAvailableResult.NotSupported; }
		public LanguageAvailableResult IsLanguageAvailable(Java.Util.Locale loc) => LanguageAvailableResult.NotSupported;
		public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params) => OperationResult.Error;
		public OperationResult Speak(string text, QueueMode queueMode, Android.OS.Bundle @params, string utteranceId) => OperationResult.Error;
		public OperationResult Speak(Java.Lang.ICharSequence text, QueueMode queueMode, Android.OS.Bundle @params, string utteranceId) => OperationResult.Error;
		public OperationResult SetSpeechRate(float speechRate) => OperationResult.Success;
		public OperationResult SetPitch(float pitch) => OperationResult.Success;
		public OperationResult Stop() => OperationResult.Success;
		public void Shutdown() { }
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
		public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
		public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";
		public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
		public const string ActionSettings = "android.settings.SETTINGS";
		public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";
		public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";

		public static class Secure
		{
			public const string AndroidId = "android_id";
			public const string LocationMode = "location_mode";
			/// <summary>
			/// The Android id reads as this fixed string, and every other name reads as null.
			/// </summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "0000000000000000" : null;
			/// <summary>
			/// Always 0 here; Android throws SettingNotFoundException for a setting that is
			/// missing.
			/// </summary>
			public static int GetInt(Android.Content.ContentResolver resolver, string name) => 0;
			public static int GetInt(Android.Content.ContentResolver resolver, string name, int def) => def;
		}

		public static class Global
		{
			public static int GetInt(Android.Content.ContentResolver resolver, string name, int def) => def;
		}

		public static class System
		{
			public static string GetString(Android.Content.ContentResolver resolver, string name) => null;
		}
	}

	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
		public const string ExtraOutput = "output";
		public const string ExtraVideoQuality = "android.intent.extra.videoQuality";
		public const string ExtraDurationLimit = "android.intent.extra.durationLimit";

		public static class IMediaColumns
		{
			public const string DisplayName = "_display_name";
			public const string MimeType = "mime_type";
			public const string RelativePath = "relative_path";
			public const string Data = "_data";
			public const string Size = "_size";
		}

		public static class Images
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
				public static string InsertImage(Android.Content.ContentResolver cr, Android.Graphics.Bitmap source, string title, string description) => null;
			}
		}

		public static class Audio
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
				public const string RecordSoundAction = "android.provider.MediaStore.RECORD_SOUND";
				public static class InterfaceConsts
				{
					public const string Data = "_data";
					public const string Title = "title";
					public const string RecordSound = "android.provider.MediaStore.RECORD_SOUND";
				}
			}
		}

		public static class Video
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media");
			}
		}

		public static class Downloads
		{
			public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/downloads");
		}
	}

	public static class OpenableColumns
	{
		public const string DisplayName = "_display_name";
		public const string Size = "_size";
	}

	public static class DocumentsContract
	{
		/// <summary>
		/// Always false here, so no URI is treated as a document URI.
		/// </summary>
		public static bool IsDocumentUri(Android.Content.Context context, Android.Net.Uri uri) => false;
		public static string GetDocumentId(Android.Net.Uri documentUri) => null;
	}
}

namespace Android.Database
{
	public interface ICursor : Android.Runtime.IJavaObject
	{
		int Count { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		int GetInt(int columnIndex);
		long GetLong(int columnIndex);
		bool IsNull(int columnIndex);
		void Close();
	}
}
