using Android.Content;

namespace EvviRel.PlatformAndroid
{
	/// <summary>Whether a listener is dropped after its first result or stays for later ones.</summary>
	public enum ActivityResultListenerType
	{
		Oneshot,
		Persistent
	}

	/// <summary>
	/// Waits for the result of an activity started for a result; AApplication hands the result to
	/// the listener registered for its request code.
	/// </summary>
	public interface IActivityResultListener
	{
		ActivityResultListenerType Type { get; }
		int RequestCode { get; }
		void Execute(Intent data);
		void Canceled();
	}
}
