/*
 * Edits one recall order: each line's returned positions are validated, and the Finish command is
 * enabled only when every line is valid. The constructor gives lines without positions an empty
 * collection, marks the order active in storage and validates all lines. After that, Validate runs
 * again whenever a position's quantity, barcode or serial number changes, and whenever the line
 * edit screen calls back. Finish runs in three steps: a pre check on returned quantities and
 * barcodes, a background step that sends the result and finishes the order in storage, and a post
 * step that goes back a screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing.Recallorder;
using MOT.Storage;
using MOT.Storage.OM;
using System.Linq;

namespace MOT.ViewModel.RecallOrder
{
	public class RecallOrderViewModel : XViewModel
	{
        private readonly bool _allowSerialNumberChanges;

		public MOT.Storage.OM.RecallOrder RecallOrder { get; }

		protected MMenuCommand MiFinish = new MMenuCommand(MApplication.GuiTranslate("RecallOrder_Finish", "Finish" ), null);

        public RecallOrderViewModel(MOT.Storage.OM.RecallOrder ro, bool allowSerialNumberChanges = false)
		{
            _allowSerialNumberChanges = allowSerialNumberChanges;
			RecallOrder = ro;
			MiFinish.Set(OnFinishPre, OnFinishBack, OnFinishPost);
			// Empty collections let Validate, BuildRequest and Dispose enumerate Positions on
			// every line.
			foreach (RecallOrderLine line in ro.Lines.Where(line => line.Positions == null))
			{
				line.Positions = new ObservableRangeCollection<MRecallOrderLineElementResult>();
			}
			RecallOrdersStorage.Instance.SetActiveRecallOrder(ro);
			foreach ( RecallOrderLine line in ro.Lines )
			{
				Validate( line );
			}
			RefreshMenuVisibilities();
		}

		private EventResult OnFinishPre(MEvent ev)
		{
			// A line blocks finishing if its total is missing or negative, or if it has a
			// backflow-traced material with a returned quantity above zero and no barcode.
			RecallOrderLine roline = RecallOrder.Lines.FirstOrDefault(l => l.TotalReturnedQuantity == null || l.TotalReturnedQuantity < 0 || l.MaterialMaster != null && l.MaterialMaster.Value.BackflowTracing && l.ReturnedQuantity > 0 && string.IsNullOrEmpty(l.Barcode));
			if (roline == null)
			{
				return EventResult.OK(null);
			}
			MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("RecallOrder_Line.ReturnedQuantityErrorAlert", "{0} Rückschubmenge wurde nicht ausgefüllt.", roline.MaterialMaster.MaterialKey), MessageType.Error);
			// The error path returns null instead of an OK result.
			return null;
		}

		public void SelectRecallOrderLine(int id)
		{
			RecallOrderLine recallOrderLine = RecallOrder.Lines.FirstOrDefault(x => x.Id == id);
			if (recallOrderLine == null)
			{
				return;
			}

            // Validate is passed as a callback so that edits on the line screen revalidate that
            // line and refresh Finish.
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateRecallOrderLineEditViewModel(RecallOrder, recallOrderLine, Validate);
			XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("logistics/recallOrders/RecallOrderLineEditView.html", vm);

			XApplication.Instance.BackToFirstScreenModel(this, true, null, true);
            // If going back to this model already leaves a line edit screen current, no second one
            // is pushed.
            if (XApplication.Instance.CurrentScreen.Model is RecallOrderLineEditViewModel)
            {
                return;
            }

			XApplication.Instance.NavigateTo(screen, NavigationType.Back);
		}

		protected virtual MRecallOrderResult BuildRequest()
		{
			var request = new MRecallOrderResult { Id = RecallOrder.Id, Lines = new System.Collections.Generic.List<MRecallOrderLineResult>(RecallOrder.Lines.Count) };
			// Each line becomes one result holding its LineNr and a list copy of its positions.
			request.Lines.AddRange(RecallOrder.Lines.Select(line => new MRecallOrderLineResult { LineNr = line.LineNr, Elements = line.Positions.ToList() }));
			return request;
		}

		protected virtual EventResult OnFinishBack(MEvent ev, EventResult param)
		{
			MRecallOrderResult request = BuildRequest();
			// The request is sent first, and only then is the order marked finished in storage.
			MLApplication.MLInstance.MonoService.SetRecallOrderLinesReturnedQuantity(new RecallOrdersStorage.FinishRecallOrderResultHandler(), request, "");
			RecallOrdersStorage.Instance.FinishRecallOrder(RecallOrder);
			return EventResult.OK(null);
		}

		protected virtual void OnFinishPost(MEvent ev, EventResult param)
		{
			XApplication.Instance.BackToPreviousScreen();
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(MiFinish);
		}

		public void RefreshMenuVisibilities()
		{
			MiFinish.IsEnabled = IsFinishEnabled();
		}

		protected virtual bool IsFinishEnabled()
		{
			// Every line must be valid; an order with no lines counts as finishable.
			RecallOrderLine line = RecallOrder.Lines.FirstOrDefault(x => !x.Valid);
			return line == null;
		}

		protected virtual void Validate(RecallOrderLine recallOrderLine)
		{
			if (recallOrderLine == null)
			{
				return;
			}

			if (recallOrderLine.ComplexEditNeeded)
			{
				// A complex line needs at least one position, while a simple line needs a quantity
				// on its first position.
				recallOrderLine.Valid = recallOrderLine.Positions != null && recallOrderLine.Positions.Any();
			}
			else
			{
				recallOrderLine.Valid = recallOrderLine.Positions?.FirstOrDefault()?.Quantity != null;
			}
			foreach ( var element in recallOrderLine.Positions )
			{
				element.RecallOrderLine = recallOrderLine;
				// Removing before adding keeps a handler from being attached twice when a line is
				// validated repeatedly.
				element.PropertyChanged -= OnPosPropChanged;
				element.PropertyChanged += OnPosPropChanged;
				element.Valid = true;
				element.Valid &= element.Quantity != null;
				// An element needs a quantity, a barcode for backflow tracing, a split value if
				// split-value managed, and a serial number only when changes are allowed and the
				// material is serial-managed.
				element.Valid &= !recallOrderLine.MaterialMaster.Value.BackflowTracing || (recallOrderLine.MaterialMaster.Value.BackflowTracing && !string.IsNullOrEmpty( element.BackFlowTrackingBarCode ) );
				element.Valid &= !recallOrderLine.MaterialMaster.Value.SplitValueManaged || !string.IsNullOrEmpty( element.SplitValue );
                element.Valid &= !_allowSerialNumberChanges || !recallOrderLine.MaterialMaster.Value.SerialNumberManaged || (recallOrderLine.MaterialMaster.Value.SerialNumberManaged && !string.IsNullOrEmpty(element.SerialNumber));
				// One invalid element invalidates the line: a simple line whose first position has
				// quantity 3 but whose second lacks a required barcode ends invalid.
				recallOrderLine.Valid &= element.Valid;
			}
			RefreshMenuVisibilities();
		}

		protected void OnPosPropChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			MRecallOrderLineElementResult element = sender as MRecallOrderLineElementResult;
			if ( element == null )
			{
				return;
			}

			if ((e.PropertyName == "Quantity" || e.PropertyName == "BackFlowTrackingBarCode" || e.PropertyName == "SerialNumber"))
			{
				Validate( element.RecallOrderLine );
			}

			if(e.PropertyName == "Quantity")
			{
				// A quantity change also raises TotalReturnedQuantity on the owning line.
				element.RecallOrderLine.OnPropertyChanged( "TotalReturnedQuantity" );
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Handlers are detached from every position so the positions stop calling back into
			// this model after disposal.
			foreach(var element in RecallOrder.Lines.SelectMany(line => line.Positions))
			{
				element.PropertyChanged -= OnPosPropChanged;
			}
		}
	}
}
