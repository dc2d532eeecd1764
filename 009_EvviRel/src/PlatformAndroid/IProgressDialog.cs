using System.Threading;

namespace EvviRel.PlatformAndroid
{
	/// <summary>The wait dialog of the skins: one of the two dialog classes, chosen by platform level.</summary>
	public interface IProgressDialog
	{
		CancellationTokenSource CancellationTokenSource { get; }
		void SetTitle(string title);
		void SetMessage(string message);
		void Show();
		void Hide();
		void Dismiss();
	}

	public static class ProgressDialogExtensions
	{
		/// <summary>The wait dialogs have one message line and no second one, so a sub-message is not shown.</summary>
		public static void SetSubMessage(this IProgressDialog dialog, string subMessage)
		{
		}
	}
}
