/*
 * Handlers here add and remove line items on the exchange proposal being shown and on the repair
 * proposal, and open picker screens whose results come back through callbacks. Most exchange
 * handlers take the proposal from ExchangePropData at DisplayExchangeProposal - 1, change one of
 * its entry collections and then call UpdateExchangeProp. Repair handlers change
 * RepairMaterialEntries or MoreAdditionalCostEntries and then pass ComputeRepairTotals to
 * PutRepairTotalsOnScreen. Picker screens subscribe their callback first, then unwind to a stack
 * marker and substitute the new screen. OnShowExchangeProposal sets DisplayExchangeProposal, so it
 * has to run before any handler that indexes with it.
 */
namespace LordaTia.ViewModel.OfferP2C;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using global::MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using LordaTia.ViewModel.OfferP2C.Utility;
using LordaTia.ViewModel.Task;
using System.Security.AccessControl;
using EvviRel.AppBase.ViewModel;
using System.Globalization;
using LordaTia.Storage;
using static LordaTia.ViewModel.Task.LordaTiaTaskMaterialsAddUsedViewModel;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Xml.Linq;
using MOT;

public partial class EvveTraP2COfferViewModel : XViewModel
{
    // Exchange Proposal
    // *****************
    void OnAddExchangeServices(object userdata)
    {
        // DisplayExchangeProposal is 1-based, so a value of 2 selects ExchangePropData[1]; a value
        // of 0 would throw.
        var xp =ExchangePropData[DisplayExchangeProposal - 1];
        // Looking up the combo's selected code first makes adding the same service twice raise the
        // existing row's quantity instead of creating a duplicate row.
        var e = xp.ExchangeServicesEntries.FirstOrDefault(x => x.CodeInLOV == xp.ServicesCombo.GetSelectedEntryCode());

		if (e == null)
		{
			// The price comes from the combo entry's additional info, parsed with the invariant
			// culture, so "12.50" gives 12.50 whatever the device locale is; a non-numeric value
			// throws here.
			e = new ExchangeServicesEntry
			{
				Checked = false,
				CodeInLOV = xp.ServicesCombo.GetSelectedEntryCode(),
				Description = xp.ServicesCombo.GetSelectedEntryText(),
				Price = decimal.Parse(xp.ServicesCombo.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture),
				Quantity = 1
			};
			xp.ExchangeServicesEntries.Add(e);
		}
		else
		{
			e.Quantity++;
		}	
		
		UpdateExchangeProp();
	}
    void OnRemoveExchangeServices(object userData)
    {
		var xp = this.ExchangePropData[DisplayExchangeProposal - 1];
		// Removal has two modes. With nothing checked, the entry matching the combo's selected
		// code loses one unit. Otherwise every checked entry is set to zero. For example, a
		// selected entry with quantity 1 drops to 0 and is filtered out below.
		if (xp.ExchangeServicesEntries.Count(elem => elem.Checked) == 0)
		{
			foreach (var exchangeRepairMaterialEntry in xp.ExchangeServicesEntries)
			{
				if (exchangeRepairMaterialEntry.CodeInLOV == xp.ServicesCombo.GetSelectedEntryCode())
				{
					exchangeRepairMaterialEntry.Quantity--;
				}
			}
		}
		else
		{
			foreach (var exchangeRepairMaterialEntry in xp.ExchangeServicesEntries)
			{
				if (exchangeRepairMaterialEntry.Checked)
				{
					exchangeRepairMaterialEntry.Quantity = 0;
				}
			}
		}

		// The filtered copy is built before Clear because the Where is lazy over the same
		// collection; clearing first would leave nothing to copy. Entries at quantity 0 or below
		// are dropped here.
		var ncollection = new ObservableRangeCollection<ExchangeServicesEntry>(xp.ExchangeServicesEntries.Where(elem => elem.Quantity > 0));
		xp.ExchangeServicesEntries.Clear();
		xp.ExchangeServicesEntries.AddRange(ncollection);

		UpdateExchangeProp();
		return;
    }
    void OnAddExchangeAdditionalCost(object userdata)
    {
		var xp = this.ExchangePropData[DisplayExchangeProposal - 1];
		// The three checks run in order, and the first one that fails shows its message and
		// returns without adding anything.
		if (xp.AdditionalCostPrice == decimal.Zero)
		{
			MApplication.Instance.ShowMessage(
				MApplication.Translate("Error", "Error"),
				MApplication.Translate("P2C_ADDING_AdditionalCOST", "The price cannot be 0"));
			return;
		}

		if (string.IsNullOrEmpty(xp.AdditionalCostDesc))
		{
			MApplication.Instance.ShowMessage(
				MApplication.Translate("Error", "Error"),
				MApplication.Translate("P2C_ADDING_AdditionalCOST", "The description cannot be empty"));
			return;
		}

		if (xp.AdditionalCostQuantity == 0)
		{
			MApplication.Instance.ShowMessage(
				MApplication.Translate("Error", "Error"),
				MApplication.Translate("P2C_ADDING_AdditionalCOST", "The quantity cannot be 0"));
			return;
		}

		// Additional costs are free-text, so no merge by code happens; each valid add appends a
		// new row.
		var e = new ExchangeAdditionalCostEntry
		{
			Checked = false,
			Price = xp.AdditionalCostPrice,
			Description = xp.AdditionalCostDesc,
			Quantity = xp.AdditionalCostQuantity
		};

		xp.ExchangeAdditionalCostEntries.Add(e);
		// The input fields are reset after the add so the next cost starts blank and cannot be
		// re-added by accident.
		xp.AdditionalCostPrice = decimal.Zero;
		xp.AdditionalCostDesc = "";
		xp.AdditionalCostQuantity = 0;

		UpdateExchangeProp();
	}
    void OnRemoveExchangeAdditionalCost(object userdata)
    {
		var xp = this.ExchangePropData[DisplayExchangeProposal - 1];
		// Only checked rows are removed; unlike services, there is no decrement of the selected
		// entry here.
		if (xp.ExchangeAdditionalCostEntries.Count(elem => elem.Checked ) > 0)
		{
			var ncollection = new ObservableRangeCollection<ExchangeAdditionalCostEntry>(xp.ExchangeAdditionalCostEntries.Where(elem => !elem.Checked ));
			xp.ExchangeAdditionalCostEntries.Clear();
			xp.ExchangeAdditionalCostEntries.AddRange(ncollection);
		}
		UpdateExchangeProp();
	}
    void OnAddExchangeInstDeliv(object userdata)
	{
		var xp = this.ExchangePropData[DisplayExchangeProposal - 1];
		// Same merge-by-code rule as services: a repeated selection raises the quantity of the
		// existing row.
		var e = xp.ExchangeInstDelivEntries.FirstOrDefault(x => x.CodeInLOV == xp.InstDelivCombo.GetSelectedEntryCode());

		if (e == null)
		{
			// The additional info holds two comma-separated fields, action then price. For
			// example, "2,35.00" gives Action 2 and Price 35.00. A value without a comma makes the
			// index [1] throw.
			e = new ExchangeInstAndDelivEntry
			{
				Checked = false,
				CodeInLOV = xp.InstDelivCombo.GetSelectedEntryCode(),
				Description = xp.InstDelivCombo.GetSelectedEntryText(),
				Price = decimal.Parse(xp.InstDelivCombo.GetSelectedEntryAdditionalInfo().Split(',')[1], CultureInfo.InvariantCulture),
				Quantity = 1,
				Action = int.Parse(xp.InstDelivCombo.GetSelectedEntryAdditionalInfo().Split(',')[0], CultureInfo.InvariantCulture)
			};
			xp.ExchangeInstDelivEntries.Add(e);
		}
		else
		{
			e.Quantity++;
		}

		UpdateExchangeProp();
	}
    void OnRemoveExchangeInstDeliv(object userdata)
	{
		var xp = this.ExchangePropData[DisplayExchangeProposal - 1];
		// Same two-mode removal as for services: decrement the selected code when nothing is
		// checked, otherwise zero the checked rows, then filter out quantities of 0 or below.
		if (xp.ExchangeInstDelivEntries.Count(elem => elem.Checked) == 0)
		{
			foreach (var exchangeRepairMaterialEntry in xp.ExchangeInstDelivEntries)
			{
				if (exchangeRepairMaterialEntry.CodeInLOV == xp.InstDelivCombo.GetSelectedEntryCode())
				{
					exchangeRepairMaterialEntry.Quantity--;
				}
			}
		}
		else
		{
			foreach (var exchangeRepairMaterialEntry in xp.ExchangeInstDelivEntries)
			{
				if (exchangeRepairMaterialEntry.Checked)
				{
					exchangeRepairMaterialEntry.Quantity = 0;
				}
			}
		}

		var ncollection = new ObservableRangeCollection<ExchangeInstAndDelivEntry>(xp.ExchangeInstDelivEntries.Where(elem => elem.Quantity > 0));
		xp.ExchangeInstDelivEntries.Clear();
		xp.ExchangeInstDelivEntries.AddRange(ncollection);

		UpdateExchangeProp();
		return;
	}
    void OnAddExchangeAppliances(object userdata)
    {
        // The chosen price-list id comes back through AddPriceListAppliance into
        // OnAddApplianceExchange. The handler is subscribed before navigation so no selection is
        // missed.
        var vm = new EvveTraExchangeApplianceResearch();
        vm.AddPriceListAppliance += OnAddApplianceExchange;
		var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C_ExchangeApplianceResearch.html", vm);
		// Going back to the exchange-proposal marker first and then substituting keeps the
		// research screen directly above the proposal screen.
		XApplication.Instance.BackToPreviousMarker(Stackmark_ExchangeProposal);
		XApplication.Instance.NavigateTo(scr, NavigationType.Substitute);
    }

	void OnAddApplianceExchange(int pricelistId)
    {
		// Negative ids are ignored, so nothing is added for them.
		if (pricelistId < 0) return;

		var xp = ExchangePropData[DisplayExchangeProposal - 1];
		// An appliance already in the list is ignored outright; its quantity is not increased,
		// which differs from services.
		if (xp.ExchangeApplianceseEntries.Count(elem => elem.Id == pricelistId) > 0) return;

		var elem = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.FindById(pricelistId);


		// Missing discount strings in the price-list entry default to "0". The remaining discounts
		// start at zero.
		var e = new ExchangeApplianceEntry
		{
			Id = pricelistId,
			Checked = false,
			Quantity = 1,
			ActionDiscount = decimal.Parse(elem.P2CPriceListEntry.SpecialActionDiscount ?? "0", CultureInfo.InvariantCulture),
			BasicDiscount = decimal.Parse(elem.P2CPriceListEntry.BasicDiscount ?? "0", CultureInfo.InvariantCulture),
			AdditionalDiscount = decimal.Zero,
			LoyaltyDiscount = decimal.Zero,
			RepurchaseDiscount = decimal.Zero


		};
		// Edits to an appliance row, such as quantity or discounts, must update the proposal
		// totals, so each new entry forwards its PropertyChanged to UpdateExchangeProp.
		e.PropertyChanged += NewApplianceOnPropertyChanged;

		xp.ExchangeApplianceseEntries.Add(e);
		UpdateExchangeProp();
	}

    private void NewApplianceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        UpdateExchangeProp();
    }

    void OnRemoveExchangeAppliances(object userdata)
    {
		var xp = ExchangePropData[DisplayExchangeProposal - 1];
		// todelete is lazy, but it is fully enumerated before the collection is rebuilt, so it
		// sees the rows as they were before removal.
		var todelete = xp.ExchangeApplianceseEntries.Where(elem => elem.Checked);
		if (todelete.Any())
        {
			foreach (var exchangeRepairMaterialEntry in todelete)
			{
                // Unsubscribing removed rows stops them from triggering recalculation after they
                // leave the list.
                exchangeRepairMaterialEntry.PropertyChanged -= NewApplianceOnPropertyChanged;
			}
            var ncollection = new ObservableRangeCollection<ExchangeApplianceEntry>(xp.ExchangeApplianceseEntries.Where(elem => !elem.Checked));
			xp.ExchangeApplianceseEntries.Clear();
			xp.ExchangeApplianceseEntries.AddRange(ncollection);
		}
		UpdateExchangeProp();
	}

    // -------------------------------------------------------------------------
    // Methods that were on RepairProposal
    // -------------------------------------------------------------------------
    void OnRemoveRepairMaterial(object userdata)
    {
        // Checked rows are dropped from a copy, and Set then replaces the list contents in one
        // step.
        List<RepairMaterialEntry> tmpMaterialEntries = new List<RepairMaterialEntry>(RepairMaterialEntries);
        tmpMaterialEntries.RemoveAll(elem => elem.Checked);
        RepairMaterialEntries.Set(tmpMaterialEntries);
        // Recalculate and update the summary
        PutRepairTotalsOnScreen(ComputeRepairTotals());
    }

    void OnAddRepairMaterial(object userdata)
    {
        // Preventive mode together with NewMaterialForPreventiveCallBack routes the picked
        // material back to OnNewMaterialAddedToRepairProposal instead of the task's own material
        // list.
        var vm = new LordaTiaTaskMaterialsAddUsedViewModel(WcTaskSE, null);
        vm.IsPreventiveMode = true;
        vm.NewMaterialForPreventiveCallBack += OnNewMaterialAddedToRepairProposal;
        var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/logistics/TaskMaterialsAddUsed.html", vm);
        XApplication.Instance.BackToPreviousMarker(Stackmark_RepairProposal);
        XApplication.Instance.NavigateTo(scr, NavigationType.Substitute);
    }

    void OnNewMaterialAddedToRepairProposal(UsedMaterial um)
    {
        // Every pick appends a new row with quantity 1 and no discount; nothing is merged with an
        // existing row. The final price is the unit price, or 0 when no unit price is set.
        var tmpMaterialEntries = new RepairMaterialEntry{
            Checked = false,
            Discount = 0,
            FinalPrice = um.MaterialMaster.UnitPriceAsDecimal ?? 0m,
            MaterialMaster = um.MaterialMaster,
            Quantity = 1
        };                                                                     

        RepairMaterialEntries.Add(tmpMaterialEntries);

        // Recalculate and update the summary
        PutRepairTotalsOnScreen(ComputeRepairTotals());
    }

    /// <summary>
    /// index travels to the edit screen as indexInList and comes back in OnUpdateMaterialAdded to
    /// find the row again, so RepairMaterialEntries must not be reordered while the editor is open.
    /// </summary>
    public void MaterialChangeCommand(int index)
    {
        var repmatentry = RepairMaterialEntries[index];
        var viewModel = new EvveTra.EvveTraMaterialEditViewModel(new EvveTra.ViewModel.MaterialAddUpdateArgs
        {
            binLocationId = -1,
            binLocationName = "",
            Material = repmatentry.MaterialMaster,
            discount = repmatentry.Discount,
            finalPrice = repmatentry.FinalPrice,
            quantity = repmatentry.Quantity,
            enableAvailabilitiInVanStock = false,
            indexInList = index
        }, false, decimal.Zero);
        viewModel.UpdateMaterialAdded += OnUpdateMaterialAdded;
        var whvh = new WebViewHandler(viewModel);
        var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/MaterialsEdit.html", viewModel, whvh, "EvveTraMaterialEditViewModel");
        XApplication.Instance.BackToPreviousMarker(Stackmark_RepairProposal);
        XApplication.Instance.NavigateTo(scr, NavigationType.Substitute);
    }

    void OnUpdateMaterialAdded(object sender, EvveTra.ViewModel.MaterialAddUpdateArgs args)
    {
        var materialEditViewModel = sender as EvveTra.EvveTraMaterialEditViewModel;
        // Debug.Assert only checks this in debug builds; release builds continue without the
        // check.
        Debug.Assert(materialEditViewModel != null);
        var repmatentry = RepairMaterialEntries[args.indexInList];
        // A quantity of 0 returned from the editor deletes the row; any other value updates it in
        // place.
        if (args.quantity == 0)
        {
            RepairMaterialEntries.Remove(repmatentry);
        }
        else
        {
            repmatentry.Quantity = args.quantity;
            repmatentry.Discount = args.discount;
            repmatentry.FinalPrice = args.finalPrice;
            // The row is changed in place without any change to the collection itself, so a
            // property change is raised by hand to refresh the bound list.
            this.OnPropertyChanged("RepairMaterialEntries");

        }
        PutRepairTotalsOnScreen(ComputeRepairTotals());

    }

    void OnRemoveMoreAdditionalCost(object userdata)
    {
        // Mirrors the exchange-service removal: checked rows are zeroed, or, with none checked,
        // the row matching the combo's selected code loses one unit. The filter below then drops
        // rows at zero.
        if (MoreAdditionalCostEntries.Count(elem => elem.Checked) > 0)
        {
            foreach (var repairMaterialEntry in MoreAdditionalCostEntries)
            {
                if (repairMaterialEntry.Checked)
                {
                    repairMaterialEntry.Quantity = 0;
                }
            }
        }
        else
        {
            foreach (var repairMaterialEntry in MoreAdditionalCostEntries)
            {
                if (repairMaterialEntry.CodeInLOV == MoreAdditionalCost.GetSelectedEntryCode())
                {
                    repairMaterialEntry.Quantity--;
                }
            }
        }
       
        var ncollection = new ObservableRangeCollection<MoreAdditionaoCostEntry>(MoreAdditionalCostEntries.Where(elem=> elem.Quantity>0));
        MoreAdditionalCostEntries.Clear();
        MoreAdditionalCostEntries.AddRange(ncollection);

        // Recalculate and update the summary
        PutRepairTotalsOnScreen(ComputeRepairTotals());
    }


    void OnAddMoreAdditionalCost(object userdata)
    {
        // A cost already in the list under the selected code gets its quantity raised. Otherwise a
        // new row is created with its price parsed from the combo's additional info.
        var e = MoreAdditionalCostEntries.FirstOrDefault(e => e.CodeInLOV == MoreAdditionalCost.GetSelectedEntryCode());
        

        if (e == null)
        {
            MoreAdditionalCostEntries.Add
                (new MoreAdditionaoCostEntry
                {
                    Checked = false,
                    CodeInLOV = MoreAdditionalCost.GetSelectedEntryCode(),
                    Description = MoreAdditionalCost.GetSelectedEntryText(),
                    Price = decimal.Parse(MoreAdditionalCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture),
                    Quantity= 1
                });
        }
        else
        {
            e.Quantity++;
        }
        
        // Recalculate and update the summary
        PutRepairTotalsOnScreen(ComputeRepairTotals());
    }

	void OnShowExchangeProposal(int propNr, object userdata)
	{
		// The proposal number is stored first because every exchange handler indexes
		// ExchangePropData with it.
		DisplayExchangeProposal = propNr;
		var wvh = new WebViewHandler(this);
		// The screen is registered under Stackmark_ExchangeProposal, the marker that the appliance
		// picker later goes back to. Navigation first unwinds to Stackmark, so only one proposal
		// screen sits on the stack.
		var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C_ExchangeProposal.html", this, wvh, Stackmark_ExchangeProposal);
        XApplication.Instance.BackToPreviousMarker(Stackmark);
		XApplication.Instance.NavigateTo(scr, NavigationType.Substitute);
	}

}
