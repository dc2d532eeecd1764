/*
 * Adapts Android broadcast delivery to a delegate. Each received broadcast is passed to
 * OnReceiveEvent with its context and intent, and is ignored while no delegate is set. The
 * delegate can be replaced after construction.
 */
using Android.Content;
using Android.Util;

using NLog;

using EvviRel.AppBase;

#nullable enable
namespace EvviRel.PlatformAndroid.Utilities
{
	public class ABroadcastReceiver : BroadcastReceiver
	{
		public delegate void OnReceiveDelegate(Context? context, Intent? intent);
		public OnReceiveDelegate? OnReceiveEvent { get; set; }
		
		public ABroadcastReceiver(OnReceiveDelegate? OnReceiveEvent)
		{
			this.OnReceiveEvent = OnReceiveEvent;
		}

		public override void OnReceive(Context? context, Intent? intent)
		{
			if (OnReceiveEvent != null)
			{
				OnReceiveEvent(context, intent);
			}
		}

	}

}
