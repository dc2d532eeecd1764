/*
 * Backs the availability-check result page. It keeps the chosen material master and a bindable
 * result list. The constructor hands CheckAvailability to PostponeExecuteBack, and
 * CheckAvailability runs a synchronous availability query for the material's id.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using ch.evvirel.mlogistics.core;
using MOT.Sql;
using MOT.Sql.logistics;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;

namespace MOT.ViewModel.AvailabilityCheck
{
	public class MlAvailabilityCheckResultViewModel : XViewModel
	{
		public const string Html = "/logistics/AvailabilityCheckQueryResponseView.html";

		public IMaterialMaster MaterialMaster { get; set; }

		public QueryObservableCollection<BaseClass> ResultList { get; set; }

		public MlAvailabilityCheckResultViewModel(IMaterialMaster mm)
		{
			this.MaterialMaster = mm;
			this.ResultList = new QueryObservableCollection<BaseClass>();

			// CheckAvailability reads MaterialMaster.Id, so a null material fails when it runs.
			MLApplication.MLInstance.PostponeExecuteBack(this.CheckAvailability, true);
		}


		public virtual void CheckAvailability()
		{
			QueryList<QrAvailabilityCheck> listAV = QrAvailabilityCheck.GetListSynchrounous<QrAvailabilityCheck>(MaterialMaster.Id, 1, 1, null, null, null, null, null, false);
			// ReplaceRange swaps the whole contents, so a repeated check does not pile up rows.
			this.ResultList.ReplaceRange(listAV);
		}
	}
}
