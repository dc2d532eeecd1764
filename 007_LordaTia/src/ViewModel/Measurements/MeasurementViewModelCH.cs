/*
 * Variant of the measurement screen that trims the no-measure reason list, reads switches from
 * stored parameters, and on save sends either nine manual readings or the chosen reason code
 * before returning to the task overview.
 */
using System;
using System.Linq;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;
using EvveTra.Communication.Datatypes.Task;
using LordaTia;
using LordaTia.Model;

namespace LordaTia.ViewModel.Measurements
{
	public class MeasurementViewModelCH : MeasurementViewModel
	{
		public String ManualResistance { get; set; }
		public String ManualMaxResistance { get; set; }
		public String ManualCurrent { get; set; }
		public String ManualMaxCurrent { get; set; }
		public String ManualIsoResistance { get; set; }
		public String ManualMaxIsoResistance { get; set; }
		public String ManualPECurrent { get; set; }
		public String ManualMaxPECurrent { get; set; }
		public String ManualCableLengthPE { get; set; }
		public bool ExtraMeasurementFieldEnabled { get; set; }
        public string NoMeasureReasonText { get; set; }
        public MeasurementViewModelCH(MWCTaskSe task) : base(task)
		{
			// Codes "10", "20" and "30" are removed before the count check below, so that check
			// sees the reduced list.
			NoMeasureReason.ListLOV.RemoveAll(lov => { return new[] { "10", "20", "30" }.Contains(lov.Code); });

            ParametersStorage.Instance.Get("MonoMOT", "ENABLE_EXTRA_MEASUREMENT_FIELDS");
			ExtraMeasurementFieldEnabled = ParametersStorage.Instance.Get("MonoMOT", "ENABLE_EXTRA_MEASUREMENT_FIELDS") == "1";
			// With exactly two entries where one has a null code, the other entry is preselected;
			// if both codes are null, nothing is selected.
			if(NoMeasureReason.ListLOV.Count == 2)
			{
				if(NoMeasureReason.ListLOV.Any(lov => lov.Code == null))
				{
					var manualMeasure = NoMeasureReason.ListLOV.SingleOrDefault(lov => lov.Code != null);
					if(manualMeasure == null)
						return;

					NoMeasureReason.InitSelectedEntry(manualMeasure.Code);
				}
			}

		}

		public override bool DisableManualMeasurement
		{
			get
			{
				var message = ParametersStorage.Instance.Get("MonoMOT", "DISABLE_MANUAL_MEASUREMENT");
				// True only when the DISABLE_MANUAL_MEASUREMENT parameter equals "1"; a missing
				// value or any other value keeps manual entry enabled.
				return !message.IsNullOrEmpty() && message == "1";
			}
		}

		public override void SaveNoMeasure()
		{
			string reasonCode = NoMeasureReason.GetSelectedEntryCode();

			// Manual values are sent only for the only-manual reason code while manual entry is
			// allowed; otherwise the reason code and its text are registered.
			if (reasonCode == ONLY_MANUAL_POSSIBLE_REASON_CODE && !DisableManualMeasurement)
			{
				// The nine fields are joined by semicolons in this fixed order, and null fields
				// become empty segments, so nine nulls give ";;;;;;;;".
				RegisterMeasurementToTask(ResManualMeasure, MeasurementViewModel.SarText4, string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}",
					ManualResistance, ManualMaxResistance, ManualCurrent, ManualMaxCurrent, ManualIsoResistance, ManualMaxIsoResistance, ManualPECurrent, ManualMaxPECurrent, ManualCableLengthPE), true, SavingMeasureSuccess, null, NoMeasureReasonText);
			}
			else
				RegisterMeasurementToTask(ResNoMeasure, MeasurementViewModel.SarText4, reasonCode, true, SavingMeasureSuccess, NoMeasureReason.GetSelectedEntryText(), NoMeasureReasonText);

			XApplication.Instance.BackToPreviousMarker("TaskOverview");
		}
	}
}
