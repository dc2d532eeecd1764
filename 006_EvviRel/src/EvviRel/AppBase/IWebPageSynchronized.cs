/*
 * Named page that is told which page names were synchronized.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase
{
	public interface IWebPageSynchronized
	{
		string PageName { get; }

		void OnSynchronization(IEnumerable<String> pageSynched);
	}
}
