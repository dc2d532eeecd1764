/*
 * Validates a P2C offer and saves it as key/value entries, and navigates between the offer's
 * web-view pages. The three navigation handlers first go back to the offer's stack marker and then
 * open one HTML page. CheckOffer runs the page checks in a fixed order and stops at the first
 * failure, after showing a translated message. SaveOffer deletes the offers already stored for the
 * task and resets the shared offer object. It then writes the main page, contacts, repair proposal
 * and all three exchange proposals into offer.OfferData through PushEntryValue, and stores the
 * result. Nothing in SaveOffer calls CheckOffer, so the caller decides whether to validate first.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.OfferP2C;
using LordaTia.Storage;
using LordaTia.ViewModel.OfferP2C.Utility;
using LordaTia.ViewModel.Report;

namespace LordaTia.ViewModel.OfferP2C {
    public partial class EvveTraP2COfferViewModel : XViewModel {
        #region Actions

        /// <summary>
        /// Show the General Info screen
        /// </summary>
        /// <param name="userdata"></param>
        private void OnShowGeneralInfo(object userdata) {
            // The handler is built on this view model, so the page binds to the same offer state
            // as the other offer pages.
            WebViewHandler model = new WebViewHandler(this);
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C_GeneralInfo.html", this, model, Stackmark_GeneralInfo);
            // Going back to the offer's marker before navigating means that moving between info
            // pages swaps the current page instead of stacking another one on top.
            XApplication.Instance.BackToPreviousMarker(EvveTraP2COfferViewModel.Stackmark, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Show the contact info screen
        /// </summary>
        /// <param name="userdata"></param>
        private void OnShowContactInfo(object userdata) {
            WebViewHandler model = new WebViewHandler(this);
            // Same pattern as the general info handler. Only the HTML path and the marker given to
            // the new screen differ.
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C_ContactInfo.html", this, model, Stackmark_ContactInfo);
            XApplication.Instance.BackToPreviousMarker(EvveTraP2COfferViewModel.Stackmark, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Show RepairProposal screen
        /// </summary>
        /// <param name="userdata"></param>
        private void OnShowRepairProposal(object userdata) {
            WebViewHandler model = new WebViewHandler(this);
            // The repair proposal page is opened the same way, with its own marker, after going
            // back to the offer marker.
            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/offer/OfferP2C_RepairProposal.html", this, model, Stackmark_RepairProposal);
            XApplication.Instance.BackToPreviousMarker(EvveTraP2COfferViewModel.Stackmark, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Check the offer details
        /// </summary>
        private bool CheckOffer() {
            // The && chain short-circuits, so the user sees only the first failing check. Task
            // data is checked first, then the main page, contacts, repair proposal and exchange
            // proposals. Reordering the chain changes which message appears first.
            return Check_TaskData() && CheckOffer_MainPage() && CheckOffer_ContactPage() && CheckOffer_RepairProposal() && CheckOffer_ExchangeProposal();
        }

        #endregion

        #region Functions
        /// <summary>
        /// Check the task data
        /// </summary>
        private bool Check_TaskData() {

            // IsNullOrEmpty treats a null model number and "" alike, and both block the offer.
            if (string.IsNullOrEmpty(WcTaskSE.ApplianceModelNumber)) {
                MApplication.Instance.ShowMessage(
                     MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_ApplianceMissing", "The ApplianceModel is missing. Please enter it before you create a offer"),
                     MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check that mandatory fields are populated in the exchange proposal
        /// </summary>
        /// <returns></returns>
        private bool CheckOffer_ExchangeProposal() {
            // A fixed count of three means ExchangeProp and ExchangePropData must each hold at
            // least three elements. The loop stops at the first proposal that fails, so later
            // proposals are not checked or reported.
            for (int i = 0; i < 3; i++) {
                if (!CheckExchangeProposal(i)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check if exchange proposal is correct
        /// </summary>
        /// <returns></returns>
        private bool CheckExchangeProposal(int propNr) {
            // Both collections are read at the same index, so element i of each must describe the
            // same proposal.
            ExchangeProposalInformation ex_p_info = ExchangeProp[propNr];
            ExchangeSingleProposal exSingle_p = ExchangePropData[propNr];

            // Only an enabled proposal needs two-men information. That means the special situation
            // flag is set or at least one special-case entry exists. The message adds 1 to propNr,
            // so index 0 is shown to the user as proposal 1.
            if (ex_p_info.EnableExchangeProposal && exSingle_p.SpecialSituationCheck == false && exSingle_p.ExchangeSpecialCaseEntries.Count == 0) {
                MApplication.Instance.ShowMessage(
                     MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_TwoMenCases", "Check the TwoMen information in exchange proposal {0}", propNr + 1),
                     MessageType.Info);
                return false;

            }
            // This price check runs whether or not the proposal is enabled. A final price that
            // differs from the rounded price needs a description. Example: final 100.00, rounded
            // 105.00 and an empty description fails here.
            if (ex_p_info.TotGrossFinalPrice != ex_p_info.TotGrossRounded && ex_p_info.TotFinalPriceDescription.Length == 0) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("P2C_CHECKREPORT_SEPriceDescription", "FinalPrice do not match the RoundedPrice and but no description is present for exchange proposal {0}", propNr + 1),
                    MessageType.Info);
                return false;
            }

            // A described difference passes the previous check, but the final price may still not
            // go above the rounded price. Example: final 110.00, rounded 105.00 with a description
            // passes the previous check and fails here. So the final price can only be lowered.
            if (ex_p_info.TotGrossFinalPrice > ex_p_info.TotGrossRounded) {
                MApplication.Instance.ShowMessage(
                   MApplication.Translate("Error", "Error"),
                   MApplication.Translate("P2C_CHECKREPORT_SEPriceTooBig", "FinalPrice is bigger than RoundedPrice for exchange proposal {0}", propNr + 1),
                   MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check RepairProposal
        /// </summary>
        /// <returns></returns>
        private bool CheckOffer_RepairProposal() {

            // Any non-zero extra cost, negative values included, needs a description. A zero value
            // needs none.
            if (ExtraCostValue != decimal.Zero && ExtraCostDescription.Length == 0) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("P2C_CHECKREPORT_ExtraCostDescription", "Missing mandatory field: ExtraCostDescription"),
                    MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check people contact
        /// </summary>
        /// <returns></returns>
        private bool CheckOffer_ContactPage() {
            // The owner contact is checked only while the owner section is shown.
            if (IsShowOwner && !CheckContactValid(OwnerContactPanel.Contact)) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("P2C_CHECKREPORT_Owner_Contact", "Missing mandatory field: Owner Contact"),
                    MessageType.Info);
                return false;
            }

            // The invoice, customer and caretaker contacts are checked in every case, with no
            // visibility flag.
            if (!CheckContactValid(InvoiceContactPanel.Contact)) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_Invoice_Contact", "Missing mandatory field: Invoice Contact"),
                    MessageType.Info);
                return false;
            }

            if (!CheckContactValid(CustomerContactPanel.Contact)) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_Customer_Contact", "Missing mandatory field: Customer Contact"),
                    MessageType.Info);
                return false;
            }

            if (!CheckContactValid(CaretakerContactPanel.Contact)) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_Caretaker_Contact", "Missing mandatory field: Caretaker Contact"),
                    MessageType.Info);
                return false;
            }

            // The deviated contact is checked only while the deviated address is shown.
            if (IsShowDeviatedAddress && !CheckContactValid(DeviatedContactPanel.Contact)) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_Deviated_Contact", "Missing mandatory field: Deviated Contact"),
                    MessageType.Info);
                return false;
            }

            // An ownership value of "50" is accepted only while the deviated address is shown, so
            // that code and a visible deviated contact must go together.
            if (OfferOwnerShip == "50" && !IsShowDeviatedAddress) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_Deviated_Problem", "Deviated contact not selected but it is set as Ownership"),
                    MessageType.Info);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Check the contact is valid or not
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        protected bool CheckContactValid(MTaskContact contact) {
            // A contact is valid when last name, zip code and city are all non-null and non-empty.
            // No other contact field is checked. The method is protected, so derived view models
            // can reuse it.
            return !(string.IsNullOrEmpty(contact.ContactInformation.LastName) ||
               string.IsNullOrEmpty(contact.ContactInformation.Zipcode) ||
               string.IsNullOrEmpty(contact.ContactInformation.City));
        }

        /// <summary>
        /// Check main page
        /// </summary>
        /// <returns></returns>
        private bool CheckOffer_MainPage() {

            // At least one proposal must be active. Either repair is enabled, or some exchange
            // proposal is enabled. If repair is off and ExchangeProp is empty, Any returns false
            // and the check fails.
            if (!EnableRepairProposal) {
                if (!ExchangeProp.Any(x => x.EnableExchangeProposal))   //No ExchangeProposal enabled
                {
                    MApplication.Instance.ShowMessage(
                         MApplication.Translate("Error", "Error"),
                         MApplication.Translate("P2C_CHECKREPORT_NoProposals", "No repair and exchange proposal"),
                        MessageType.Info);
                    return false;
                }
            }

            // A null code from GetSelectedEntryCode means nothing is selected. Each of the four
            // lists below is mandatory, and they are checked in this order.
            if (ApplianceColor.GetSelectedEntryCode() == null) {
                MApplication.Instance.ShowMessage(
                     MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_ApplianceColor", "Missing mandatory field: ApplianceColor"),
                    MessageType.Info);
                return false;
            }
            if (ElectricConnection.GetSelectedEntryCode() == null) {
                MApplication.Instance.ShowMessage(
                     MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_ElectricConnection", "Missing mandatory field: ElectricConnection"),
                    MessageType.Info);
                return false;
            }
            if (ElectricVoltage.GetSelectedEntryCode() == null) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_ElectricVoltage", "Missing mandatory field: ElectricVoltage"),
                    MessageType.Info);
                return false;
            }
            if (ElectricNorm.GetSelectedEntryCode() == null) {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                     MApplication.Translate("P2C_CHECKREPORT_ElectricNorm", "Missing mandatory field: ElectricNorm"),
                    MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Convert the existing information to BusinessData and store it
        /// </summary>
        private void SaveOffer() {
            //Remove All Existing P2C Store
            LordaTiaApplication.LordaTiaInstance.OfferP2CManager.RemoveTaskOffers(WcTaskSE.Id);
            //Fill the BusinessData
            offer.Status = MWCP2CConstants.OFFER_STATUS_NONE;
            // Removing the stored offers for this task id before the new offer is stored leaves
            // only one stored offer per save of this task. The status, task id and type are reset
            // on the offer object the class keeps.
            offer.TaskId = WcTaskSE.Id;
            offer.Type = 0;
            // Clearing the entries keeps values from an earlier save of the same object out of the
            // new one. The Save methods below only add entries.
            offer.OfferData.Entries.Clear();

            // Each Save method writes its own categories into offer.OfferData. The offer is passed
            // to Store only after all of them have run.
            SaveOffer_MainPage();
            SaveOffer_Contacts();
            SaveOffer_RepairProposal();
            // All three exchange proposals are written. A disabled proposal contributes only its
            // enable flag.
            for (int i = 0; i < 3; i++) {
                SaveOffer_ExchangeProposal(i);
            }
            LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Store(offer);


        }


        /// <summary>
        /// Writes one exchange proposal into category names built from the zero-based propNr. For
        /// example, propNr 0 gives "EXCHANGE_CAT0" and "EXCHANGE_APPLIANCE_CAT0", while messages
        /// shown to the user number it 1.
        /// </summary>
        private void SaveOffer_ExchangeProposal(int propNr) {

            ExchangeProposalInformation ex_p_info = ExchangeProp[propNr];
            ExchangeSingleProposal exSingle_p = ExchangePropData[propNr];

            // The enable flag is written for every proposal as the bool's text, "True" or "False",
            // before the branch below.
            PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_PROPOS_ENABLE", (ex_p_info.EnableExchangeProposal).ToString() ?? "");
            if (ex_p_info.EnableExchangeProposal) {
                // The net total adds services, recycle cost from the price list, appliances
                // without installation and additional cost. Installation, delivery and two-men
                // totals are not part of it. Example: 50 + 20 + 400 + 30 gives 500, written as
                // "500.00".
                decimal totalNetWithAccessory = ex_p_info.TotalServices + ex_p_info.TotalRecycleCostFromPriceList + ex_p_info.TotalAppliancesWithoutInstallation + ex_p_info.TotalAdditionalCost;

                // The "0.00" format with InvariantCulture always writes two decimals with a dot
                // and no grouping. For example, 1234.5 becomes "1234.50" in any device culture.
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALNETWITHACCESSORY", totalNetWithAccessory.ToString("0.00", CultureInfo.InvariantCulture));

                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "TOTAL_EXCHANGE_COST", ex_p_info.TotNet.ToString("0.00", CultureInfo.InvariantCulture));
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALVAT", ex_p_info.Vatvalue.ToString("0.00", CultureInfo.InvariantCulture));
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALCOSTWITHVAT", ex_p_info.TotGross.ToString("0.00", CultureInfo.InvariantCulture));
                // The rounded gross and the final price are stored next to each other. These are
                // the two values compared in CheckExchangeProposal.
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALCOSTWITHVAT5CENT", ex_p_info.TotGrossRounded.ToString("0.00", CultureInfo.InvariantCulture));
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALCOSTWITHVATSEPRICE", ex_p_info.TotGrossFinalPrice.ToString("0.00", CultureInfo.InvariantCulture));
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALCOSTWITHVATSEDESC", ex_p_info.TotFinalPriceDescription);

                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_TOTALCOSTWITHOUT_INST", ex_p_info.TotalAppliancesWithoutInstallation.ToString("0.00", CultureInfo.InvariantCulture));
                //Used special
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_SPECIALCASES", exSingle_p.SpecialSituationCheck.ToString() ?? "");
                // The last argument numbers the rows of a repeated category. The counter goes back
                // to 0 before each list, so every category starts at row 0, and fields with the
                // same index belong to the same row.
                int index = 0;
                foreach (ExchangeSpecialCaseEntry entry in exSingle_p.ExchangeSpecialCaseEntries) {
                    PushEntryValue(offer.OfferData, "EXCHANGE_USEDSPECIAL_CAT" + propNr, "USEDSPECIAL_CODE", entry.CodeInLOV, index);
                    index++;
                }
                //Used specific services

                index = 0;
                foreach (ExchangeServicesEntry entry in exSingle_p.ExchangeServicesEntries) {
                    // Quantities use InvariantCulture without a format string, so they keep their
                    // type's default text rather than the fixed two decimals used for prices.
                    PushEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT" + propNr, "USEDSERVICE_QUANTITY", entry.Quantity.ToString(CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT" + propNr, "USEDSERVICE_CODE", entry.CodeInLOV, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT" + propNr, "USEDSERVICE_PRICE", entry.Price.ToString("0.00", CultureInfo.InvariantCulture), index);
                    index++;
                }
                //Used additional Cost
                index = 0;
                foreach (ExchangeAdditionalCostEntry entry in exSingle_p.ExchangeAdditionalCostEntries) {
                    // Additional cost rows store a free-text description instead of a list code,
                    // unlike services and installation/delivery rows.
                    PushEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT" + propNr, "USEDADDITIONALCOST_QUANTITY", entry.Quantity.ToString(CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT" + propNr, "USEDADDITIONALCOST_DESCRIPTION", entry.Description, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT" + propNr, "USEDADDITIONALCOST_PRICE", entry.Price.ToString("0.00", CultureInfo.InvariantCulture), index);
                    index++;
                }

                //Used Installation and Delivery Cost
                index = 0;
                foreach (ExchangeInstAndDelivEntry entry in exSingle_p.ExchangeInstDelivEntries) {
                    PushEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT" + propNr, "INSTDELIV_QUANTITY", entry.Quantity.ToString(CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT" + propNr, "INSTDELIV_CODE", entry.CodeInLOV, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT" + propNr, "INSTDELIV_PRICE", entry.Price.ToString("0.00", CultureInfo.InvariantCulture), index);
                    index++;
                }
                // The final installation and delivery total and the price-list total are stored
                // under separate keys, so both figures are kept.
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "TOT_INSTDELIV_COST_FINAL", ex_p_info.TotalInstallDeliv.ToString("0.00", CultureInfo.InvariantCulture));
                //TwoMen
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "TWOMEN_TOT", ex_p_info.TotalTwoMen.ToString("0.00", CultureInfo.InvariantCulture));
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "INSTDELIV_TOT", ex_p_info.TotalInstallDelivFromPricelist.ToString("0.00", CultureInfo.InvariantCulture));

                //Appliance list 
                index = 0;
                foreach (ExchangeApplianceEntry entry in exSingle_p.ExchangeApplianceseEntries) {
                    // Each appliance row combines two sources. Key, color, norm, dimension, price,
                    // family, model and recycling come from the price-list element found by the
                    // entry's Id, while quantity and the discount chain come from the entry
                    // itself.
                    WcSeP2CPriceListElement element = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.FindById(entry.Id);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_KEY", element.Model12NC, index);
                    // The color key is a constant, not a literal, so it must match wherever that
                    // constant is read.
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, GT_APPLIANCECOLOR, element.P2CPriceListEntry.Color, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_NORM", element.P2CPriceListEntry.Norm, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_DIMENSION", element.P2CPriceListEntry.Dimension, index);
                    // The price-list price is passed on as it is, without the "0.00" formatting
                    // applied to the entry's own amounts.
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE", element.P2CPriceListEntry.Price, index);


                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_QUANTITY", entry.Quantity.ToString(CultureInfo.InvariantCulture), index);
                    // Discounts are written in sequence: basic, action, additional, loyalty,
                    // repurchase. Each one is followed by the price after it, so each row keeps
                    // every step of the chain.
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_BASIC_DISCOUNT", entry.BasicDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE_AFTER_BASIC", entry.PriceAfterBasicDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_ACTION_DISCOUNT", entry.ActionDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE_AFTER_ACTION", entry.PriceAfterActionDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_ADDICTIONAL_DISCOUNT", entry.AdditionalDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE_AFTER_ADDITIONAL", entry.PriceAfterAdditionalDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_LOYALTY_DISCOUNT", entry.LoyaltyDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE_AFTER_LOYALTY", entry.PriceAfterLoyaltyDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_REPURCHASE_DISCOUNT", entry.RepurchaseDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_PRICE_AFTER_REPURCHASE", entry.PriceAfterRepurchaseDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    // The net price is the final price after all discounts. The gross price, on
                    // the next line, is that final price including installation.
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_NET_PRICE", entry.FinalPriceAfterDiscount.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_GROSS_PRICE", entry.FinalPriceAfterDiscountWithInstallation.ToString("0.00", CultureInfo.InvariantCulture), index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_DESCR", element.ProdFamily, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_MODEL", element.Model, index);
                    PushEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_RECYCLING", element.P2CPriceListEntry.RecyclePrice, index);
                    index++;
                }

                // The total for appliances without installation is written a second time under
                // this key. It is the same value stored earlier as EXCHANGE_TOTALCOSTWITHOUT_INST.
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "TOT_APPLIANCE_NO_INSTALL", ex_p_info.TotalAppliancesWithoutInstallation.ToString("0.00", CultureInfo.InvariantCulture));
                // The remark is written only for enabled proposals, like every other field in this
                // branch.
                PushEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_REMARK", exSingle_p.Remark);
            }
        }

        #endregion
    }
}
