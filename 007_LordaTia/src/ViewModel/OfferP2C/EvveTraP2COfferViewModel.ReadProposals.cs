/*
 * Rebuilds the exchange and repair proposal sections of the view model from a stored offer, whose
 * data is a flat list of entries keyed by category and field name. Per-proposal exchange
 * categories carry the proposal number as a suffix, and repeated rows such as services or
 * appliances are told apart by their Sequence. Each loop finds its rows through one marker field,
 * then reads the row's other fields by passing that entry's sequence to PullEntryValue. Target
 * lists are cleared before refilling, so reading an offer again replaces rows instead of adding to
 * them. Display texts, some prices and appliance ids come from the current LOV lists or managers,
 * while quantities, discounts and amounts come from the offer.
 */
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Storage.OM;
using MOT.ViewModel.Utility;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using EvveTra;
using LordaTia.Storage;
using LordaTia.ViewModel.OfferP2C.Utility;

namespace LordaTia.ViewModel.OfferP2C
{
    public partial class EvveTraP2COfferViewModel : XViewModel
    {
        /// <summary>
        /// Loads one exchange proposal. propNr selects both the slots in ExchangeProp and
        /// ExchangePropData and the category suffix; for example, propNr 2 reads "EXCHANGE_CAT2",
        /// "EXCHANGE_USEDSERVICE_CAT2" and "EXCHANGE_APPLIANCE_CAT2".
        /// </summary>
        private void ReadOffer_ExchangeProposal(WcSeOfferP2C offer, int propNr)
        {
            ExchangeProposalInformation propInfo = ExchangeProp[propNr];
            ExchangeSingleProposal propData = ExchangePropData[propNr];
            // All five row lists are emptied before the enable flag is checked, so a disabled
            // proposal keeps no rows left over from a previously read offer.
            propData.ExchangeSpecialCaseEntries.Clear();
            propData.ExchangeServicesEntries.Clear();
            propData.ExchangeAdditionalCostEntries.Clear();
            propData.ExchangeInstDelivEntries.Clear();
            propData.ExchangeApplianceseEntries.Clear();

            // The stored text is upper-cased before comparing, so "true", "True" and "TRUE" all
            // enable the proposal. Any other value, including an empty one, disables it and skips
            // every loop below.
            propInfo.EnableExchangeProposal = PullEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_PROPOS_ENABLE")
                .ToUpper() == "TRUE";
            if (propInfo.EnableExchangeProposal)
            {
                propData.SpecialSituationCheck = PullEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_SPECIALCASES").
                    ToUpper() == "TRUE";
                // Each special-case row is found by its USEDSPECIAL_CODE entry. Only the code is
                // stored in the offer; Checked always starts false.
                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "EXCHANGE_USEDSPECIAL_CAT"+propNr && entry.Fieldname == "USEDSPECIAL_CODE"))
                {
                    int? sequence = entry.Sequence;
                    // The code is read again through PullEntryValue with the same sequence, so
                    // every loop uses one lookup path keyed by category, field and sequence.
                    string codeInLOV = PullEntryValue(offer.OfferData, "EXCHANGE_USEDSPECIAL_CAT"+propNr, "USEDSPECIAL_CODE", sequence);
                    // The display text comes from the current LOV, not from the offer; a saved
                    // code that is no longer in the list gets no description.
                    string description = ExchangePropData[propNr]
                        .SpecialSituationCombo.ListLOV.Find(x => x.Code == codeInLOV)?.Text;
                    ExchangeSpecialCaseEntry specialCaseEntry = new ExchangeSpecialCaseEntry() {
                        Checked = false,
                        CodeInLOV = codeInLOV,
                        Description = description
                    };
                    propData.ExchangeSpecialCaseEntries.Add(specialCaseEntry);
                }

                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "EXCHANGE_USEDSERVICE_CAT"+propNr && entry.Fieldname == "USEDSERVICE_CODE"))
                {
                    int? sequence = entry.Sequence;
                    string codeInLOV = PullEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT"+propNr, "USEDSERVICE_CODE", sequence);
                    // Numbers are parsed with InvariantCulture, so the offer must use "." as the
                    // decimal separator whatever the machine's culture; for example, "12.50" gives
                    // 12.50.
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT"+propNr, "USEDSERVICE_QUANTITY", sequence), CultureInfo.InvariantCulture);
                    decimal price = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_USEDSERVICE_CAT"+propNr, "USEDSERVICE_PRICE", sequence), CultureInfo.InvariantCulture);
                    // As with special cases, a code missing from ServicesCombo leaves Description
                    // null without stopping the row from loading.
                    string description = ExchangePropData[propNr]
                        .ServicesCombo.ListLOV.Find(x => x.Code == codeInLOV)?.Text;
                    ExchangeServicesEntry serviceEntry = new ExchangeServicesEntry() {
                        Checked = false,
                        CodeInLOV = codeInLOV,
                        Quantity = quantity,
                        Price = price,
                        Description = description
                    };
                    propData.ExchangeServicesEntries.Add(serviceEntry);
                }

                // Additional-cost rows have no LOV code, so they are found by their quantity
                // field, and their description is taken from the offer instead of from a list.
                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "EXCHANGE_ADDITIONALCOST_CAT"+propNr && entry.Fieldname == "USEDADDITIONALCOST_QUANTITY"))
                {
                    int? sequence = entry.Sequence;
                    string description = PullEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT"+propNr, "USEDADDITIONALCOST_DESCRIPTION", sequence);
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT"+propNr, "USEDADDITIONALCOST_QUANTITY", sequence), CultureInfo.InvariantCulture);
                    decimal price = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_ADDITIONALCOST_CAT"+propNr, "USEDADDITIONALCOST_PRICE", sequence), CultureInfo.InvariantCulture);
                    ExchangeAdditionalCostEntry additionalCostEntry = new ExchangeAdditionalCostEntry()
                    {
                        Checked = false,
                        Description = description,
                        Quantity = quantity,
                        Price = price
                    };
                    propData.ExchangeAdditionalCostEntries.Add(additionalCostEntry);
                }   

                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "EXCHANGE_INSTDELIV_CAT"+propNr && entry.Fieldname == "INSTDELIV_CODE"))
                {
                    int? sequence = entry.Sequence;
                    string codeInLOV = PullEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT"+propNr, "INSTDELIV_CODE", sequence);
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT"+propNr, "INSTDELIV_QUANTITY", sequence), CultureInfo.InvariantCulture);
                    decimal price = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_INSTDELIV_CAT"+propNr, "INSTDELIV_PRICE", sequence), CultureInfo.InvariantCulture);
                    // The action number is the first comma-separated part of the matching
                    // InstDelivCombo entry's Additionalinfo. For example, "3,7" gives action 3.
                    int action = int.Parse(ExchangePropData[propNr]
                        .InstDelivCombo.ListLOV.Find(x => x.Code == codeInLOV).Additionalinfo.Split(',')[0], CultureInfo.InvariantCulture);
                    // The description comes from the same LOV entry as the action, not from the
                    // offer.
                    string description = ExchangePropData[propNr]
                        .InstDelivCombo.ListLOV.Find(x => x.Code == codeInLOV).Text;
                    ExchangeInstAndDelivEntry instDelivEntry = new ExchangeInstAndDelivEntry() {
                        Checked = false,
                        CodeInLOV = codeInLOV,
                        Quantity = quantity,
                        Price = price,
                        Description = description,
                        Action = action
                    };
                    propData.ExchangeInstDelivEntries.Add(instDelivEntry);
                }

                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "EXCHANGE_APPLIANCE_CAT" + propNr && entry.Fieldname == "APPLIANCE_KEY"))
                {
                    int? sequence = entry.Sequence;
                    // Key, color, dimension and norm together select the price list element, and
                    // only its Id is kept on the appliance entry.
                    string keyInLOV = PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_KEY", sequence);
                    string color = PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, GT_APPLIANCECOLOR, sequence);
                    string dimension = PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_DIMENSION", sequence);
                    string norm = PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_NORM", sequence);

                    WcSeP2CPriceListElement element = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager
                        .GetByKeyColorDimensionNorm(keyInLOV, color, dimension, norm);
                        
                    // The five discounts are stored separately, exactly as read from the offer.
                    // Nothing here combines them with the price list element's values.
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_QUANTITY", sequence), CultureInfo.InvariantCulture);
                    decimal basicDiscount = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_BASIC_DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    decimal actionDiscount = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_ACTION_DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    decimal additionalDiscount = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_ADDICTIONAL_DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    decimal loyaltyDiscount = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_LOYALTY_DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    decimal repurchaseDiscount = decimal.Parse(PullEntryValue(offer.OfferData, "EXCHANGE_APPLIANCE_CAT" + propNr, "APPLIANCE_REPURCHASE_DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    ExchangeApplianceEntry applianceEntry = new ExchangeApplianceEntry() {
                        Checked = false,
                        BasicDiscount = basicDiscount,
                        ActionDiscount = actionDiscount,
                        AdditionalDiscount = additionalDiscount,
                        LoyaltyDiscount = loyaltyDiscount,
                        RepurchaseDiscount = repurchaseDiscount,
                        Quantity = quantity,
                        Id = element.Id
                    };
                    // The handler is attached after the object initializer has set the loaded
                    // values, so those assignments do not reach NewApplianceOnPropertyChanged;
                    // only later changes do.
                    applianceEntry.PropertyChanged += NewApplianceOnPropertyChanged;

                    propData.ExchangeApplianceseEntries.Add(applianceEntry);
                }
    
                // The remark is read only for an enabled proposal. A disabled one keeps whatever
                // Remark propData already held.
                propData.Remark = PullEntryValue(offer.OfferData, "EXCHANGE_CAT" + propNr, "EXCHANGE_REMARK");
            }
        }

        /// <summary>
        /// Loads the single repair proposal into properties on the view model itself. Its
        /// categories have no number suffix, unlike the exchange ones.
        /// </summary>
        private void ReadOffer_RepairProposal(WcSeOfferP2C offer)
        {
            // Both repair lists are cleared before the enable check, for the same reason as the
            // exchange lists.
            MoreAdditionalCostEntries.Clear();
            RepairMaterialEntries.Clear();
            EnableRepairProposal = PullEntryValue(offer.OfferData, "REPAIR_CAT", "REPAIR_ENABLED")
                .ToUpper() == "TRUE";
            if (EnableRepairProposal)
            {
                // Each cost picker gets its selected entry from a code stored in the offer, while
                // the amount beside it is parsed from a separate field of the offer, not from the
                // selected entry.
                TravelTimeCost.InitSelectedEntry(PullEntryValue(offer.OfferData, "REPAIR_CAT", "FLATRATE_TRAVELTIME"));
                TravelTimeValue = decimal.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "VALUE_TRIPTIME_FR"), CultureInfo.InvariantCulture);
                TravelTimeFactor.InitSelectedEntry(PullEntryValue(offer.OfferData, "REPAIR_CAT", "TRIP_EXPENSE_CODE"));
                WorkTimeCost.InitSelectedEntry(PullEntryValue(offer.OfferData, "REPAIR_CAT", "FLATRATE_WORKTIME"));
                WorkTimeValue = decimal.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "VALUE_WORKTIME_FR"), CultureInfo.InvariantCulture);
                // The work time is parsed as a whole number, so a stored value with a fractional
                // part cannot be read here.
                WorkMinutesValue = int.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "WORK_TIME"), CultureInfo.InvariantCulture);
                ExtraCostValue = decimal.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "SPECIALCOST_COST"), CultureInfo.InvariantCulture);
                ExtraCostDescription = PullEntryValue(offer.OfferData, "REPAIR_CAT", "SPECIALCOST_DESC");
                AdditionalCost.InitSelectedEntry(PullEntryValue(offer.OfferData, "REPAIR_CAT", "SURCHARGE_CODE"));
                AdditionalCostValue = decimal.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "SURCHARGE_CODE_FR"), CultureInfo.InvariantCulture);
                MeasurementCost.InitSelectedEntry(PullEntryValue(offer.OfferData, "REPAIR_CAT", "MEASUREMENT_CODE"));
                MeasurementCostValue = decimal.Parse(PullEntryValue(offer.OfferData, "REPAIR_CAT", "MEASUREMENT_CODE_FR"), CultureInfo.InvariantCulture);

                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                             entry.Category == "REPAIR_MORECOSTS_CAT" && entry.Fieldname == "MORECOST_CODE"))
                {
                    int? sequence = entry.Sequence;
                    string codeInLOV = PullEntryValue(offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_CODE", sequence);
                    // The price for this row comes from the LOV entry's Additionalinfo, not from
                    // the offer, so it follows the current list. Quantity and description are
                    // taken from the offer.
                    MLOVEntry lovEntry = MoreAdditionalCost.ListLOV.Find(x => x.Code == codeInLOV);
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_QUANTITY", sequence), CultureInfo.InvariantCulture);
                    string description = PullEntryValue(offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_DESC", sequence);
                    MoreAdditionaoCostEntry costEntry = new MoreAdditionaoCostEntry
                    {
                        Checked = false,
                        CodeInLOV = codeInLOV,
                        Quantity = quantity,
                        Description = description,
                        Price = decimal.Parse(lovEntry.Additionalinfo, CultureInfo.InvariantCulture)
                    };
                    MoreAdditionalCostEntries.Add(costEntry);
                }

                foreach (var entry in offer.OfferData.Entries.Where(entry =>
                    entry.Category == "OFFER_SPARE_REPAIR_CAT" && entry.Fieldname == "MATERIAL_KEY"))
                {
                    int? sequence = entry.Sequence;
                    // The material is looked up in the material master by the key stored in the
                    // offer. Only quantity and discount are read from the offer itself.
                    MaterialMaster material = EvveTraApplication.EvveTraInstance.MaterialMasterManager.FindByMaterialKey(
                        PullEntryValue(offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "MATERIAL_KEY", sequence), -1, null);
                    int quantity = int.Parse(PullEntryValue(offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "QUANTITY", sequence), CultureInfo.InvariantCulture);
                    decimal discount = decimal.Parse(PullEntryValue(offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "DISCOUNT", sequence), CultureInfo.InvariantCulture);
                    RepairMaterialEntry materialEntry = new RepairMaterialEntry
                    {
                        Checked = false,
                        Quantity = quantity,
                        MaterialMaster = material,
                        Discount = discount,
                        FinalPrice = (material.UnitPriceAsDecimal ?? 0) - discount
                    };
                    // Rows are added in the order their MATERIAL_KEY entries appear in the offer's
                    // entry list.
                    RepairMaterialEntries.Add(materialEntry);
                }
            }
        }
    }
}
