/*
 * View model for a wait dialog whose Cancel menu command cancels the token source, which GetToken
 * creates lazily under a lock; the cancel handler reports the event as canceled. A dialog receives
 * the command through AssignMenuCommands.
 */
using System.Threading;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;

namespace AppBase.X.UIX
{
	public class WaitDialogVM : XViewModel, IXDialogMenuCommandProvider
	{
		private CancellationTokenSource _cancellationTokenSource;
		private string _message;

		public CancellationTokenSource CancellationTokenSource
		{
			get => _cancellationTokenSource;
			private set => _cancellationTokenSource = value;
		}
		private CancellationToken GetToken()
		{
			// The lock is shared with OnCancelPre, so creating the source and cancelling it never
			// interleave; the source is created once and then reused.
			lock (_l)
			{
				if (this.CancellationTokenSource == null)
				{
					this.CancellationTokenSource = new CancellationTokenSource();
				}
				return this.CancellationTokenSource.Token;
			}
		}

		public string Message
		{
			get => _message;
			set => this.SetProperty(ref _message, value, nameof(Message));
		}
		
		protected MMenuCommand miCancel = new MMenuCommand(MApplication.GuiTranslate( "Cancel","Cancel"), null);
		private object _l = new object();

		public WaitDialogVM(bool cancellable)
		{
			miCancel.Set(null, OnCancelPre);
		}

		/// <summary>
		/// Cancels the source whose token the running work was handed.
		/// </summary>
		private EventResult OnCancelPre(MEvent ev)
		{
			lock (_l)
			{
				// If no token has been handed out yet, there is no source and nothing is
				// cancelled.
				this.CancellationTokenSource?.Cancel();
			}
			return EventResult.Canceled();
		}

		public void SetCancellable(bool value)
		{
		}

		public void AssignMenuCommands(XDialog xcs)
		{
			xcs.AddMenuElement(this.miCancel);
		}
	}
}
