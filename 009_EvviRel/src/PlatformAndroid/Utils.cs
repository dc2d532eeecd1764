/*
 * Converts a .NET string to a Java ICharSequence through a one-element array conversion.
 */
namespace EvviRel.PlatformAndroid 
{
    public class Utils
    {
		public static Java.Lang.ICharSequence StringToICharSequence(string str)
		{
			return Android.Runtime.CharSequence.ArrayFromStringArray(new string[] { str })[0];
		}

	}
}
