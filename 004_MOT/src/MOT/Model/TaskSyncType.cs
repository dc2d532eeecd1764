/*
 * Combinable sync scopes; All is ActiveTask | OtherTasks, which is value 3.
 */
using System;

namespace MOT.Model
{
	[Flags]
	public enum TaskSyncType
	{
		ActiveTask = 1,
		OtherTasks = 2,
		All = ActiveTask | OtherTasks
	}
}
