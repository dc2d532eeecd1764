using System;

namespace EvviRel.AppBase.Utils
{
	/// <summary>
	/// The timer behind PCLTimer: calls the callback with the state after dueTime milliseconds,
	/// then every period milliseconds (Timeout.Infinite: only once), until disposed.
	/// </summary>
	internal sealed class CallbackTimer : IDisposable
	{
		private readonly System.Threading.Timer timer;

		public CallbackTimer(Action<object> callback, object state, int dueTime, int period)
		{
			timer = new System.Threading.Timer(s => callback(s), state, dueTime, period);
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
