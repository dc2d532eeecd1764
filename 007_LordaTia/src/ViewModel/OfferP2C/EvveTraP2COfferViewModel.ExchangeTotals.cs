/*
 * Computes the money totals of one exchange proposal and pushes them into the bound proposal
 * object so the screen updates. ComputeExchangeTotals reads the entries of
 * ExchangePropData[propNr] and sums appliances, services, additional costs and install/delivery
 * charges. It then adds VAT from getVAT and applies a five-cent rounding through final5CentRound,
 * and it returns null while _initPhase is set. PutExchangeTotalsOnScreen copies that result field
 * by field into ExchangeProp[propNr], and UpdateExchangeProp chains both for the proposal
 * currently displayed. getVAT caches the rate in _vat after its first lookup, so later calls never
 * consult the tax list again.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT;
using System.Collections.Generic;
using System;
using EvviRel.AppBase.Gui.Command;
using EvveTra.Communication.Datatypes.OfferP2C;
using System.Linq;
using LordaTia.ViewModel.OfferP2C.Utility;
using EvviRel.AppBase.Utils;
using System.Globalization;
using EvveTra;
using MOT.Communication.Datatypes;
using LordaTia.Storage;
using System.Windows.Markup;

namespace LordaTia.ViewModel.OfferP2C {
    public partial class EvveTraP2COfferViewModel : XViewModel {
        /// <summary>
        /// propNr is a zero-based index and must be valid for both ExchangePropData and
        /// ExchangeProp.
        /// </summary>
        private TotalsExchangeComputation ComputeExchangeTotals(int propNr) {
            // PutExchangeTotalsOnScreen treats a null result as leave the screen unchanged, so
            // totals requested during initialisation are skipped.
            if (_initPhase) {
                return null;
            }

            TotalsExchangeComputation totals = new TotalsExchangeComputation();

            // Capture for convenience
            ExchangeSingleProposal exData = ExchangePropData[propNr];
            ExchangeProposalInformation exProp = ExchangeProp[propNr];

            {
                // The sum of all the standard fields
                totals.totalAppliancesWithoutInstallation = exData.ExchangeApplianceseEntries.Sum(entry => entry.FinalPriceAfterDiscount * entry.Quantity);
                // Every entry is summed whether or not its Checked flag is set, here and for the
                // appliances and additional costs. Services use the entry's own Price, not a
                // price-list value.
                totals.totalServices = exData.ExchangeServicesEntries.Sum(entry => entry.Quantity * entry.Price);
                totals.totalAdditionalCost = exData.ExchangeAdditionalCostEntries.Sum(entry => entry.Quantity * entry.Price);
            }

            {
                decimal TotalRecycleCost = 0;
                decimal TotalTwoMan = 0;
                decimal TotalInstall = 0;
                decimal TotalInstallDeliv = 0;

                // Compute the costs from the member from the price list
                foreach (ExchangeApplianceEntry entry in exData.ExchangeApplianceseEntries) {
                    // Add-on prices are stored as text in the price list and parsed with the
                    // invariant culture, so "12.50" reads as 12.50. Text that is not a number in
                    // that form, or a missing price-list element, makes this throw and aborts the
                    // whole computation.
                    decimal priceRecycle = decimal.Parse(entry.AppliancePriceListElement.P2CPriceListEntry.RecyclePrice, CultureInfo.InvariantCulture);
                    decimal priceTwoManPrice = decimal.Parse(entry.AppliancePriceListElement.P2CPriceListEntry.TwoManPrice, CultureInfo.InvariantCulture);
                    decimal priceInstall = decimal.Parse(entry.AppliancePriceListElement.P2CPriceListEntry.InstallPrice, CultureInfo.InvariantCulture);

                    // Each add-on scales with quantity: an appliance with Quantity 2 and
                    // RecyclePrice "30.00" adds 60.00 to the recycle total.
                    TotalRecycleCost = TotalRecycleCost + (priceRecycle * entry.Quantity);
                    TotalInstallDeliv = TotalInstallDeliv + (priceInstall * entry.Quantity);

                    TotalTwoMan = TotalTwoMan + (priceTwoManPrice * entry.Quantity);
                }

                decimal TotalInstallAndDelivFromAddCost = 0;

                // Compute the costs from the additional costs manual entries
                bool someReplaces = false;
                // The manual install and delivery entries are always charged. Any one of them with
                // the replace action switches off the price-list install and two-man charges
                // below.
                foreach (ExchangeInstAndDelivEntry entry in exData.ExchangeInstDelivEntries) {

                    TotalInstallAndDelivFromAddCost = TotalInstallAndDelivFromAddCost + (entry.Price * entry.Quantity);

                    // If there is someone to replace, most of the stuff is free.
                    if (entry.Action == INSTALL_AND_DELIVERY_ACTION_REPLACE) {
                        someReplaces = true;
                    }
                }

                // total becomes the install/delivery figure: manual entries plus recycling, plus
                // the price-list install and two-man costs only when nothing is replaced.
                decimal total = 0;
                total = total + TotalInstallAndDelivFromAddCost;

                totals.totalRecycleCostFromPriceList = TotalRecycleCost;

                total = total + TotalRecycleCost;// Always present

                // Example: manual entries 50, recycle 30, price-list install 80 and two-man 40
                // give 200 without a replace entry and 80 with one. In the second case the two
                // shown sub-totals are 0 and their alert flags are true, so the screen can mark
                // them.
                if (!someReplaces) {
                    total = total + TotalInstallDeliv + TotalTwoMan;

                    totals.totalTwoMen = TotalTwoMan;
                    totals.totalTwoMenAlert = false;

                    totals.totalInstallDelivFromPricelist = TotalInstallDeliv;
                    totals.totalInstallDelivFromPricelistAlert = false;
                }
                else {
                    totals.totalTwoMen = 0;
                    totals.totalTwoMenAlert = true;

                    totals.totalInstallDelivFromPricelist = 0;
                    totals.totalInstallDelivFromPricelistAlert = true;
                }

                totals.totalInstallDeliv = total;


            }

            // VAT is charged on the sum of the four groups. Recycle, install and two-man costs
            // reach it only through totalInstallDeliv, so none is counted twice.
            decimal totalForVAT = totals.totalAppliancesWithoutInstallation + totals.totalServices + totals.totalInstallDeliv + totals.totalAdditionalCost;
            // getVAT returns a percentage, hence the division by 100. Math.Round on decimal rounds
            // a half-cent to the even cent by default, so 0.125 becomes 0.12. Example: net 123.45
            // at 8 gives 9.876, rounded to 9.88, and the gross is 133.33.
            decimal vat = Math.Round(totalForVAT * getVAT() / 100, 2);
            decimal gross = totalForVAT + vat;
            // For a gross of 133.33 the rounded total is 133.35.
            decimal totalGrossRounded = final5CentRound(gross);

            totals.totNet = totalForVAT;
            totals.vatvalue = vat;
            totals.totGross = gross;

            // Both rounded fields are written only when the rounded value differs from what totals
            // already holds. totals was created at the top of this method, so otherwise these
            // fields keep their initial values.
            if (totals.totGrossRounded != totalGrossRounded) {
                totals.totGrossRounded = totalGrossRounded;
                totals.totGrossFinalPrice = totalGrossRounded;
            }

            return totals;
        }
        /// <summary>
        /// A null result leaves every field of the proposal as it was. Each assignment goes through
        /// a bindable setter, so bound controls are notified field by field.
        /// </summary>
        public void PutExchangeTotalsOnScreen(TotalsExchangeComputation result, int propNr) {
            if (result == null) {
                return;
            }

            ExchangeProp[propNr].TotalAppliancesWithoutInstallation = result.totalAppliancesWithoutInstallation;
            ExchangeProp[propNr].TotalServices = result.totalServices;
            ExchangeProp[propNr].TotalAdditionalCost = result.totalAdditionalCost;

            ExchangeProp[propNr].TotalRecycleCostFromPriceList = result.totalRecycleCostFromPriceList;
            ExchangeProp[propNr].TotalTwoMen = result.totalTwoMen;
            ExchangeProp[propNr].TotalTwoMenAlert = result.totalTwoMenAlert;


            ExchangeProp[propNr].TotalInstallDelivFromPricelist = result.totalInstallDelivFromPricelist;
            ExchangeProp[propNr].TotalInstallDelivFromPricelistAlert = result.totalInstallDelivFromPricelistAlert;

            ExchangeProp[propNr].TotalInstallDeliv = result.totalInstallDeliv;

            ExchangeProp[propNr].TotNet = result.totNet;
            ExchangeProp[propNr].Vatvalue = result.vatvalue;
            ExchangeProp[propNr].TotGross = result.totGross;

            ExchangeProp[propNr].TotGrossRounded = result.totGrossRounded;

            // The computed final price replaces whatever ExchangeProp held in this field before.
            ExchangeProp[propNr].TotGrossFinalPrice = result.totGrossFinalPrice;
        }
        /// <summary>
        /// Moves a two-decimal amount to a multiple of 0.05 by looking at the last cent digit.
        /// Digits 1 and 2 go down to 0, 3 and 4 go up to 5, 6 and 7 go down to 5, and 8 and 9 go up
        /// to the next 0. Example: 12.33 becomes 12.35 and 12.38 becomes 12.40. The digit is read
        /// from the value formatted with two decimals, while the correction is applied to the value
        /// itself.
        /// </summary>
        private decimal final5CentRound(decimal value) {
            string s = value.ToString("0.00", CultureInfo.InvariantCulture);

            decimal i = value;
            if (s.EndsWith("0")) {
                return i;
            } else if (s.EndsWith("1")) {
                return i - decimal.Parse("0.01", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("2")) {
                return i - decimal.Parse("0.02", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("3")) {
                return i + decimal.Parse("0.02", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("4")) {
                return i + decimal.Parse("0.01", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("5")) {
                return i;
            } else if (s.EndsWith("6")) {
                return i - decimal.Parse("0.01", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("7")) {
                return i - decimal.Parse("0.02", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("8")) {
                return i + decimal.Parse("0.02", CultureInfo.InvariantCulture);
            } else if (s.EndsWith("9")) {
                return i + decimal.Parse("0.01", CultureInfo.InvariantCulture);
            } else {
                // The "0.00" format always ends in a digit, so this branch returns the value
                // unchanged only as a fallback.
                return i;
            }
        }

        /// <summary>
        /// Returns the VAT rate as a percentage, taken from the list fetched with MT_OFFER_P2C and
        /// GT_TAX. That list must hold exactly one entry whose text is a number in invariant
        /// format.
        /// </summary>
        public decimal getVAT() {
            if (_vat != null)
                return (decimal)_vat;

            List<MLOVEntry> lov = MLApplication.MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_TAX);
            // A missing list, or a count other than one, shows an error message and caches 0. The
            // message therefore appears once, and every later total is computed without VAT.
            if (lov == null || lov.Count != 1) {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), "Missing LOV: OFFER_P2C:TAX. Continuing with VAT = 0% but please contact EvviRel ");
                _vat = 0;
                return 0;
            }
            // Text that is not a number throws here and leaves _vat unset, so the next call
            // repeats the lookup.
            _vat = decimal.Parse(lov[0].Text, CultureInfo.InvariantCulture);
            return (decimal)_vat;
        }

        /// <summary>
        /// Recomputes and shows the totals of the proposal on display. DisplayExchangeProposal is
        /// one-based, and 0 or less means none is shown, hence the -1 when indexing.
        /// </summary>
        void UpdateExchangeProp() {
            if (DisplayExchangeProposal > 0) {
                PutExchangeTotalsOnScreen(ComputeExchangeTotals(DisplayExchangeProposal - 1), DisplayExchangeProposal - 1);
            }
        }

        /// <summary>
        /// Adds the menu entries in display order: save, accept repair, the three accept-exchange
        /// commands, reject and PDF. AcceptExchangeCommands must hold at least three commands.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs) {
            xcs.AddMenuElement(SaveCommand);

            xcs.AddMenuElement(AcceptRepairCommand);
            for (int i = 0; i < 3; i++)
                xcs.AddMenuElement(AcceptExchangeCommands[i]);
            xcs.AddMenuElement(RejectOfferCommand);
            xcs.AddMenuElement(PDFOfferCommand);
        }
    }
}
