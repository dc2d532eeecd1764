/*
 * Event arguments for deactivation that carry a ConfirmBack value, which handlers can read or
 * replace.
 */
using System;

namespace EvviRel.AppBase.Proxy
{
	public class DeactivatingEventArgs : EventArgs
	{
		private ConfirmBack confirmed;
		
		public ConfirmBack BackConfirmed
		{
			get
			{
				return this.confirmed;
			}
			set
			{
				this.confirmed = value;
			}
		}
	}
}
