using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using EvviRel.AppBase.X.Model;
using EvviRel.AppBase.X.ViewModel;
using EvviRel.AppBase.X.ViewModel.Issues;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.SystemConfig;
using MOT.Helpers;
using MOT.MLResources;
using MOT.Model;
using MOT.ViewModel.GuiCreator;
using MOT.ViewModel.InputEvents;

namespace MOT.ViewModel.Report.MetaReport
{
	/// <summary>
	/// Read-only summary view of a dialog; caption, summary flags and completion are read live from
	/// the wrapped dialog on every access.
	/// </summary>
	public class BaseDialogSummaryViewModel : BindableBase
	{
		private readonly BaseMetaReportDialog _baseDialog;

		public string Name { get; set; }
		public string GroupName { get; set; }

		
		public string Caption => _baseDialog.SummaryTitle;

		
		public bool InternalSummary => _baseDialog.InternalSummary;

		
		public bool CustomerSummary => _baseDialog.CustomerSummary;

		
		public bool FulFilled => _baseDialog.FulFilled;

		/// <summary>
		/// Always false here; subclasses can override it to report that the summary has nothing to
		/// show.
		/// </summary>
		public virtual bool Empty => false;

		public BaseDialogSummaryViewModel(BaseMetaReportDialog dialog)
		{
			_baseDialog = dialog;
			Name = dialog.Name;
			GroupName = dialog.GroupName;
		}
	}
}
