/*
 * Backs the deprecated availability-check result page. It holds the search view model that
 * produced the result, a copy of the available-material rows, the selected row and a Reserve menu
 * command. Reserve is enabled only while a task is active and the selected row is not van stock. A
 * row click calls SelectEntry, which refreshes both the selection and the command. OnReserve opens
 * a stock-reservation screen for the selected row and the material read again from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView.KOBinding;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;

namespace MOT.ViewModel.AvailabilityCheck
{
	public class MlAvailabilityCheckResultViewModelDeprecated : XViewModel
	{
		public const string StackMark = "AvailabilityCheckResult";

		public MLAvailabilityCheckViewModelDeprecated ViewModel { get; set; }

		// list of materials
		public List<MAvailableMaterial> ResultList { get; set; }

		public MAvailableMaterial SelectedEntry { get; set; }

		public readonly MMenuCommand Reserve = new MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("ReserveMaterial", "Reserve"), null);

		public MlAvailabilityCheckResultViewModelDeprecated(MLAvailabilityCheckViewModelDeprecated vm, IEnumerable<MAvailableMaterial> result)
		{
			this.ViewModel = vm;
			// Copies the rows so that later changes to the caller's sequence do not alter this
			// list; a null result stays null.
			this.ResultList = result == null ?
				null :
				new List<MAvailableMaterial>(result);

			// A single result is preselected, so Reserve can be enabled without a click.
			if (result != null && this.ResultList.Count == 1)
			{
				this.SelectedEntry = this.ResultList.First();
			}

			// Construction throws when the search view model has a selected material that cannot
			// be found again by its id.
			if (vm.SelectedMaterial != null && ViewModel.FindMaterialMasterByMaterialId(vm.SelectedMaterial.Id) == null)
			{
				throw new Exception("Material not found");
			}

			this.Reserve.IsEnabled = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null && this.SelectedEntry != null &&
					this.SelectedEntry.VanStock == false;
			this.Reserve.OnEvent.OnEventPre = this.OnReserve;
		}


		protected virtual EventResult OnReserve(MEvent ev)
		{
			// Without a selection, an info message is shown and the command is cancelled before
			// any navigation.
			if (this.SelectedEntry == null)
			{
				MLApplication.MLInstance.ShowMessage(EvviRel.AppBase.MApplication.Translate("Warning", "Warning"), EvviRel.AppBase.MApplication.Translate("AvailableCheckResult_SelectEntry", "Select an entry"), MessageType.Info);
				return EventResult.Canceled();
			}

			// fetch material master again!							
			MOT.Storage.OM.MaterialMaster mm = ViewModel.FindMaterialMasterByMaterialId(ViewModel.SelectedMaterialId);					

			MLReserveMaterialViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateReserveMaterialViewModel(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask, mm.Value, this.SelectedEntry, 1);

			XScreen xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/StockReservation.html", vm);
			XApplication.Instance.NavigateTo(xcs, NavigationType.Back);

			return EventResult.OK(null);
		}

		public virtual void SelectEntry(int idx)
		{
			// ElementAt throws for an index outside 0..Count-1 or when ResultList is null.
			this.SelectedEntry = ResultList.ElementAt(idx);
			this.Reserve.IsEnabled = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null &&
					this.SelectedEntry.VanStock == false;
			// After the selection changes, the stack returns to this page's StackMark marker.
			XApplication.Instance.BackToPreviousMarker(MlAvailabilityCheckResultViewModelDeprecated.StackMark, true, null, true);
		}			

		/// <summary>
		/// Shown after an entry's storage location (the page's AdditionalStockInfos($data)): the
		/// serial and batch numbers of the available stock, where it has them.
		/// </summary>
		public virtual string AdditionalStockInfos(MAvailableMaterial entry)
		{
			if (entry == null)
				return "";
			// Empty or null parts are dropped: Serial "S1" with no BatchNr gives "S1", and both
			// parts set give "S1 - B7".
			return string.Join(" - ", new[] { entry.Serial, entry.BatchNr }.Where(x => !string.IsNullOrEmpty(x)));
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(this.Reserve);
		}
	}
}
