using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EventHandler = Android.OS.Handler;
using EventResult = EvviRel.AppBase.EventResult;
using MApplication = EvviRel.AppBase.MApplication;

namespace EvviRel.PlatformAndroid
{
	public partial class AndroidEventHandler
	{
		internal partial class QueuedEvent
		{
			/// <summary>
			/// The event's last step, on the UI thread as the preparation step: the wait spinner is
			/// hidden and the bindings are told of changes, then the follow-up step runs with the
			/// background result, unless that result is missing or cancelled (as on Windows).
			/// </summary>
			internal void PostUI(EventHandler mainThreadHandler)
			{
				mainThreadHandler.Post(() =>
				{
					try
					{
						_HideProgress();
						invalidate();
						if (_eventResult == null || _eventResult.Result == EventResult.ResultFlag.Canceled)
							return;
						Handler.OnEventPost?.Invoke(EventData, _eventResult);
					}
					catch (Exception e)
					{
						AppBase.Log.Logger.error(e);
						if (!(e is SilentException))
							MApplication.Instance.ShowMessage(MApplication.Translate("Unexpected error", "Unexpected error"), e.Message, MessageType.Error);
					}
				});
			}
		}
	}
}
