/*
 * Report view model for this variant's normal report. CheckReport returns false when a reason code
 * outside the two exempt ones is chosen and the task lacks a model number, serial number or
 * purchase date, showing which field is missing; otherwise it defers to the base check. Filling
 * the default entries sets a language-specific notice text and decides whether a spare-part-needed
 * notice is shown. SaveReport then adds that notice as an extra entry when it is visible.
 */
using EvviRel.AppBase;
using MOT.ViewModel.Report;
using System;

namespace MOT.ViewModel.Report
{
	public class EvveTraNormalReportViewModel : NormalReportViewModel
	{
		protected const string ReasonCodeCustomerNotAtHome = "33";

		protected const string ReasonCodeDeleteOrder = "36";

		private bool _isSpareNeededNoticeVisible;

		private string _spareNeededNoticeText;

		/// <summary>
		/// Casts the base task to the SE task type; reading this throws if the task is of another
		/// type.
		/// </summary>
		public EvveTra.Communication.Datatypes.Task.MWCTaskSe WCSeTask => (EvveTra.Communication.Datatypes.Task.MWCTaskSe)base.Task;

		public bool IsSpareNeededNoticeVisible
		{
			get
			{
				return _isSpareNeededNoticeVisible;
			}
			set
			{
				SetProperty(ref _isSpareNeededNoticeVisible, value, "IsSpareNeededNoticeVisible");
			}
		}

		public string SpareNeededNoticeText
		{
			get
			{
				return _spareNeededNoticeText;
			}
			set
			{
				SetProperty(ref _spareNeededNoticeText, value, "SpareNeededNoticeText");
			}
		}

		public EvveTraNormalReportViewModel(ReportContext context, bool showCode = false, bool checkMandatoryNoticeParameter = false)
			: base(context, false, false)
		{
		}

		protected override bool CheckReport()
		{
			// A null reason code, or code "33" or "36", skips these checks. They stop at the first
			// missing field: a task missing both model and serial number reports only Model12NC.
			if ((base.SelectedReasonCode != null) && ((base.SelectedReasonCode != "33") && (base.SelectedReasonCode != "36")))
			{
				if (string.IsNullOrEmpty(WCSeTask.ApplianceModelNumber))
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("OnHoldValidation", "Cannot Hold because missing mandatory field: ") + "Model12NC", MessageType.Error);
					return false;
				}

				if (string.IsNullOrEmpty(WCSeTask.ApplianceSerialNumber))
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("OnHoldValidation", "Cannot Hold because missing mandatory field: ") + "SerialNumber", MessageType.Error);
					return false;
				}

				if (!WCSeTask.AppliancePurchaseDate.HasValue)
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("OnHoldValidation", "Cannot Hold because missing mandatory field: ") + "PurhcaseDate", MessageType.Error);
					return false;
				}
			}



			return base.CheckReport();
		}

		protected override void FillDefaultReportEntries(MOT.Communication.Datatypes.Report.MReport taskReport)
		{
			// The parameter key uses the upper-cased preference language, e.g. language "de" reads
			// NormalReport_Notice_DE, and that value becomes the notice text.
			string noticeTextKey = MOT.Storage.ParametersStorage.Instance.Get("NormalReport_Notice_" + MLApplication.MLInstance.Preferences.Language.ToUpper());
			NoticeText = noticeTextKey;

			EvaluateDisplayingSpareNeededNoticeText();
		}

		public void EvaluateDisplayingSpareNeededNoticeText()
		{
			string country = MOT.MLApplication.MLInstance.Preferences.Country;
			// The notice is shown only for country DE or AT with reason code "31"; any other
			// country or code hides it.
			bool isMandatoryScreenForCountry = country == "DE" || country == "AT";
			IsSpareNeededNoticeVisible = isMandatoryScreenForCountry && (SelectedReasonCode == "31");
		}

		protected override void SaveReport()
		{
			base.SaveReport();

			// Added after the base save, and only when the notice is visible, carrying
			// SpareNeededNoticeText as the field value.
			if (IsSpareNeededNoticeVisible)
			{
                TaskReport.Entries.Add(new MOT.Communication.Datatypes.Report.MReportEntry
				{
					Fieldname = "SPAREPART_NEEDED_NOTICE_TEXT",
					Fieldvalue = SpareNeededNoticeText
				});
			}
		}
	}
}
