/*
 * Read-only summary view model for a meta-report dialog. It copies the dialog's name and group
 * once, at construction, and reads the caption, summary flags and fulfilled state from the dialog
 * on every access, so those follow the dialog's current values.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;

namespace MOT.ViewModel.Report.MetaReport
{
	public class BaseDialogSummaryViewModel : BindableBase
	{
		private readonly BaseMetaReportDialog _baseDialog;

		public string Name { get; set; }
		public string GroupName { get; set; }

		
		public string Caption => _baseDialog.SummaryTitle;

		
		public bool InternalSummary => _baseDialog.InternalSummary;

		
		public bool CustomerSummary => _baseDialog.CustomerSummary;

		
		public bool FulFilled => _baseDialog.FulFilled;

		public virtual bool Empty => false;

		public BaseDialogSummaryViewModel(BaseMetaReportDialog dialog)
		{
			_baseDialog = dialog;
			Name = dialog.Name;
			GroupName = dialog.GroupName;
		}
	}
}
