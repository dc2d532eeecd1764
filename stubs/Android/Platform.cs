// Stand-in (see Android.cs): attributes of the Android program's base class library that net48 lacks.
namespace System.Runtime.Versioning
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public sealed class SupportedOSPlatformAttribute : Attribute
	{
		public SupportedOSPlatformAttribute(string platformName) { PlatformName = platformName; }
		public string PlatformName { get; }
	}
}
