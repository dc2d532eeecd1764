/*
 * Shares one nullable cancellation token, held in static state, across the whole process.
 */
using System.Threading;

namespace EvviRel.AppBase
{
	public class ActivityScreenCancellationTokenCtx
	{
		/// <summary>
		/// Null means no token is set; each assignment replaces the previous one.
		/// </summary>
		private static CancellationToken? _currentCancellationToken;
		public static CancellationToken? CurrentCancellationToken { get => _currentCancellationToken; set => _currentCancellationToken = value; }
	}
}
