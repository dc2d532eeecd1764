/*
 * Edits a task's list of forms on the TaskOverviewFormEdit.html page. It keeps its own task
 * details view model, so that BackScreen can open a task overview screen built from that model
 * when the user leaves the editor.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;

using MOT.ViewModel.Forms;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Task
{
    public class MLTaskOverviewFormEdit : UIFormListEdit
    {
		private MLTaskDetailsViewModel vm;
		
		public override string HTMLPage
        {
			get { return "/task/TaskOverviewFormEdit.html"; }
        }

		public MTask Task { get { return this.vm.MTask; } }
		

		public MLTaskOverviewFormEdit(List<MOT.ViewModel.Forms.Components.UIForm> forms,MLTaskDetailsViewModel wm, bool readOnly, Action postAction = null) 
			: base(MApplication.Translate("MLTaskOverviewFormEdit.ModifyTaskForm", "Modify Task Form"), forms, readOnly, postAction, true)
        {
			// A new details view model is created for the same task instead of reusing wm. The
			// three flags below are copied from wm so that the overview opened by BackScreen is
			// set up like the one the user came from.
			this.vm = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(wm.MTask);
			this.vm.EnableAddReportEditingProcess = wm.EnableAddReportEditingProcess;
			this.vm.TaskOverviewType = wm.TaskOverviewType;
			this.vm.IsTaskWork = wm.IsTaskWork;

			// An explicit postAction takes precedence; when it is null, the PostAction of the
			// caller's view model is used.
			this.PostAction = postAction == null ? wm.PostAction : postAction;
		}

		/// <summary>
		/// Opens the overview built from the copied view model and reports the back step as handled
		/// by returning true.
		/// </summary>
		protected override bool BackScreen()
		{
			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(this.vm);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
			return true;
		}
    }
}
