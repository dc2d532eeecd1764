/*
 * Variant of the measurement screen whose manual-entry switch comes from user grants; it
 * preselects the only-manual reason when MeasureAvailable is "H", and on save registers the chosen
 * reason code and text before returning to the task overview.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Lov;
using EvveTra.Communication.Datatypes.Task;
using LordaTia;
using LordaTia.Model;

namespace LordaTia.ViewModel.Measurements
{
	public class MeasurementViewModelDE : MeasurementViewModel
	{
		public String ManualRSL { get; set; }
		public String ManualIDiff { get; set; }
		public String ManualOperatingCurrent { get; set; }

		public bool IsDisableAutomaticMeasure { get; set; }
		public bool IsEnableManualMeasure { get; set; }

		public MeasurementViewModelDE(MWCTaskSe task) : base(task)
		{
			// Grants are read once here, so DisableManualMeasurement does not see changes made
			// after construction.
			IsDisableAutomaticMeasure = WCUserGrantsSE.hasGrant("MonoMOT.DISABLE_AUTOMATIC_MEASURE");
			IsEnableManualMeasure = WCUserGrantsSE.hasGrant("MonoMOT.ENABLE_MANUAL_MEASURE");
		}

		public override bool DisableManualMeasurement => !IsEnableManualMeasure;

		/// <summary>
		/// Empty override, so calls to this step do nothing in this variant.
		/// </summary>
		protected override void RemoveLastMeasurement()
		{
			//Do nothing
		}

		protected override void ActivatingManualMeasurement()
		{
			if (MeasureAvailable == "H")
			{
				NoMeasureReason.SelectedEntry = NoMeasureReason.ListLOV.FirstOrDefault(x => x.Code == ONLY_MANUAL_POSSIBLE_REASON_CODE)?.Code;

				// A null selection means the LOV list lacks the only-manual code; the error is
				// shown, but the property change below is still raised.
				if (NoMeasureReason.SelectedEntry == null)
				{
					MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Error", "Error"),
					                                     MLApplication.Translate("IllegalConfigurationManagment",
					                                                             "There is not values set for ManualMeasurement activation. Please check LOVs and related parameter."),
					                                     MessageType.Error);
				}
				OnPropertyChanged("NoMeasureReason");
			}
		}

		public override void SaveNoMeasure()
		{
			string reasonCode = NoMeasureReason.GetSelectedEntryCode();
			RegisterMeasurementToTask(ResNoMeasure, MeasurementViewModel.SarText4, reasonCode, true, SavingMeasureSuccess, NoMeasureReason.GetSelectedEntryText());
			XApplication.Instance.BackToPreviousMarker("TaskOverview");
		}
	}
}
