using System.Collections.Generic;

using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;

using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Synchronization;

namespace MOT.ViewModel.Task
{
    public class MLTaskVisitsViewModel : XViewModel
	{
		/// <summary>
		/// The STACKMARK for this ViewModel.
		/// </summary>
		public const string STACKMARK = "TaskVisits.html";

		/// <summary>
		/// The task visits.
		/// </summary>
		/// <value>The task visits.</value>
		public ObservableRangeCollection<MTaskVisit> TaskVisits { get; set; }

		/// <summary>
		/// This View Model represents an list with information for task visits.
		/// </summary>
		/// <param name="task">Task.</param>
		public MLTaskVisitsViewModel(MTask task)
        {
			// The collection always exists, even when the task has no visits, so the view can bind
			// to it.
			TaskVisits = new ObservableRangeCollection<MTaskVisit>();

			if (task.TaskVisits != null) {
				this.TaskVisits.AddRange(task.TaskVisits);
			}
		}
    }
}
