using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using EvviRel.AppBase;
using EvviRel.PlatformAndroid.Controls;

namespace EvviRel.PlatformAndroid
{
	/// <summary>
	/// The helpers that the other APlatform files call and do not hold: the fields and
	/// constructor of the alert runnable, the ask-permission dialog's result holder, the cancel
	/// listener of the answer dialog, the video permission's denial action and the clean-up after
	/// a context-menu scan.
	/// </summary>
	public partial class APlatform
	{
		/// <summary>
		/// Denial of the video capture's camera and storage permissions. It does nothing: the
		/// capture request stays open, as it does while the permission dialog is shown.
		/// </summary>
		internal static readonly Action OnVideoPermissionDenied = () => { };

		/// <summary>
		/// After a scan started from the context menu, the long-pressed field of the page loses
		/// focus unless keepFocus is set, which ends the page's selection of it.
		/// </summary>
		private void CleanupMarkedInputFields(DroidWebView webView, bool keepFocus)
		{
			if (!keepFocus)
				webView?.WebView?.ClearFocus();
		}

		private partial class AlertDialogRunnable
		{
			private readonly string TitleText;
			private readonly string SubtitleText;
			private readonly string MessageText;
			private readonly MEventHandler PositiveHandler;
			private readonly MEventHandler NegativeHandler;
			private readonly Action PositiveAction;
			private readonly Action NegativeAction;
			private readonly object HandlerArgument;
			private readonly MessageType Type;

			public AlertDialogRunnable(string title, string message, MEventHandler positiveHandler,
				MEventHandler negativeHandler, object handlerArgument, MessageType type)
			{
				TitleText = title;
				MessageText = message;
				PositiveHandler = positiveHandler;
				NegativeHandler = negativeHandler;
				HandlerArgument = handlerArgument;
				Type = type;
			}
		}

		/// <summary>
		/// Holds the ask-permission dialog's builder and result; each Complete method answers the
		/// result it is named for.
		/// </summary>
		private sealed class MessageDialogHelper
		{
			public TaskCompletionSource<MessageResult> result;
			public AlertDialog.Builder builder;

			internal void CompleteYes() => result.TrySetResult(MessageResult.cmrPositive);
			internal void CompleteNo() => result.TrySetResult(MessageResult.cmrNegative);
			internal void CompleteNeutral() => result.TrySetResult(MessageResult.cmrPositive);
			internal void CompleteDismissed() => result.TrySetResult(MessageResult.cmrCanceled);

			internal void ShowBuilder()
			{
				builder.SetCancelable(false);
				builder.Show();
			}
		}

		private sealed class AlertCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
		{
			private readonly Action onCancel;

			public AlertCancelListener(Action onCancel)
			{
				this.onCancel = onCancel;
			}

			public void OnCancel(IDialogInterface dialog)
			{
				onCancel?.Invoke();
			}
		}
	}
}
