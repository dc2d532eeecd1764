/*
 * Holds the state of one material order: the TaskMissingMaterial being edited, the delivery timing
 * options and the flags that switch date and instruction requirements. The OK menu command runs
 * three phases: OnSendOrderPre validates and can cancel, OnSendOrderBackground stores the material
 * through TaskMaterialsStorage, and OnSendOrderPost navigates back. Timing options are loaded only
 * when the constructor's allowDeliveryTiming is true. Subclasses set ShowDate and
 * MandatoryDeliveryInstuction and react to timing changes through OnDeliveryTimingChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;


namespace MOT.ViewModel.AvailabilityCheck
{
	public class MLOrderMissingMaterialViewModel : XViewModel
	{
		public const string StackMark = "OrderMissingMaterial.html";
		public string BackToScreenAfterOrder { get; set; }
		public TaskMissingMaterial MissingMaterial
		{
			get; set;
		}

		private string _selectedDeliveryTimingMode;
		public string SelectedDeliveryTimingMode
		{
			get { return _selectedDeliveryTimingMode; }
			set
			{
				SetProperty(ref _selectedDeliveryTimingMode, value, nameof(SelectedDeliveryTimingMode));
				// The hook runs on every assignment, whatever SetProperty does, because its result
				// is not checked.
				OnDeliveryTimingChanged(_selectedDeliveryTimingMode);
			}
		}

		private List<MLOVEntry> _deliveryTiming;
		public List<MLOVEntry> DeliveryTiming
		{
			get { return _deliveryTiming; }
			set { SetProperty(ref _deliveryTiming, value, nameof(DeliveryTiming)); }
		}

		protected bool allowDeliveryTiming;

		private bool _ShowDate;
		public bool ShowDate
		{
			get { return _ShowDate; }
			set { SetProperty(ref _ShowDate, value, nameof(ShowDate)); }
		}

		private bool _MandatoryDeliveryInstuction;
		public bool MandatoryDeliveryInstuction
		{
			get { return _MandatoryDeliveryInstuction; }
			set { SetProperty(ref _MandatoryDeliveryInstuction, value, nameof(MandatoryDeliveryInstuction)); }
		}

		protected MMenuCommand miSendOrder = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), null);
		public MLOrderMissingMaterialViewModel(TaskMissingMaterial missingMaterial, bool allowDeliveryTiming)
		{
			MissingMaterial = missingMaterial;
			this.allowDeliveryTiming = allowDeliveryTiming;

			// Binds the three order phases to the OK command; the background phase receives the
			// result of the pre phase.
			miSendOrder.OnEvent = new MEventHandler(OnSendOrderPre, OnSendOrderBackground, OnSendOrderPost);

			if (allowDeliveryTiming)
			{
				DeliveryTiming = MLApplication.MLInstance.LOVManager.GetLov("DELIVERY_TIMING", "DELIVERY_TIMING", new LovParameters(false)
				{
					defaultFirstValue = false
				});

				// With exactly one option it is selected automatically, so no user choice is
				// needed; the setter calls the virtual hook here, so a subclass override runs
				// before the subclass constructor body.
				if (DeliveryTiming?.Count == 1)
				{
					SelectedDeliveryTimingMode = DeliveryTiming.FirstOrDefault().Code;
				}
			}

			// Set through the fields, so no change notification is raised during construction.
			_ShowDate = false;
			_MandatoryDeliveryInstuction = false;
		}

		protected virtual void OnDeliveryTimingChanged(string selectedDeliveryTimingMode)
		{
		}

		protected virtual EventResult OnSendOrderPre(MEvent ev)
		{
			// Zero or negative quantities stop the order with a warning, e.g. a quantity of 0
			// cancels before anything is stored.
			if (MissingMaterial.Quantity <= 0)
			{
				MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
					MApplication.Translate("VanstockMovement_QuantityInvalid", "Quantity must be at least 1"), MessageType.Warn);

				return EventResult.Canceled();
			}

			// All further checks apply only when there is a real choice of timing; with one
			// auto-selected option they are skipped.
			if (allowDeliveryTiming && DeliveryTiming.Count > 1)
			{
				if (SelectedDeliveryTimingMode.IsNullOrEmpty())
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
						MApplication.Translate("MLOrderMissingMaterialViewModel_InvalidDeliveryTiming", "Please select Delivery Timing!"), MessageType.Warn);

					return EventResult.Canceled();
				}

				// The null-conditional chain yields null or true when CustomInfo is null, the
				// instruction is null or it is empty; all three are != false and fail the check.
				if (MandatoryDeliveryInstuction &&
					MissingMaterial.CustomInfo?.DeliveryInstruction?.IsNullOrEmpty() != false)
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
						MApplication.Translate("MLOrderMissingMaterialViewModel_InvalidDeliveryInstruction", "Please fill Delivery Instruction!"), MessageType.Warn);

					return EventResult.Canceled();
				}

				// A missing date, or one Before the start of today, is rejected; a date later on
				// the current day passes.
				if (ShowDate && (MissingMaterial.CustomInfo?.DeliveryDate == null || MissingMaterial.CustomInfo.DeliveryDate.Value.Before(DateTime.Now.RoundToBeginOfDay())))
				{
					MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
						MApplication.Translate("MLOrderMissingMaterialViewModel_InvalidDate", "Please check Delivery Date!"), MessageType.Warn);

					return EventResult.Canceled();
				}
			}

			return EventResult.OK(null);
		}

		protected virtual EventResult OnSendOrderBackground(MEvent ev, EventResult param)
		{
			TaskMaterialsStorage.Instance.SetMissingMaterialForTask(MissingMaterial);
			return EventResult.OK(null);
		}

		private void OnSendOrderPost(MEvent ev, EventResult param)
		{
			// Without a marker the screen simply returns to the previous one; otherwise it goes
			// back to the screen registered under BackToScreenAfterOrder.
			if (string.IsNullOrEmpty(BackToScreenAfterOrder))
			{
				XApplication.Instance.BackToPreviousScreen();
			}
			else
			{
				XApplication.Instance.BackToPreviousMarker(BackToScreenAfterOrder);
			}
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(miSendOrder);
		}
	}//end of class MLOrderMissingMaterialViewModel
}//end of namespace MOT.ViewModel.AvailabilityCheck
