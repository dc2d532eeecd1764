/*
 * Flattens the offer view model's editable state into category/fieldname/value entries on
 * offer.OfferData, and reads single entries back by the same keys. SaveOffer_RepairProposal,
 * SaveOffer_Contacts and SaveOffer_MainPage each write one page's values through PushEntryValue,
 * which only appends. Nothing here removes or replaces an existing entry, so if a save runs twice
 * over the same list, PullEntryValue returns the value pushed first. Single-valued fields use a
 * null sequence, and repeated rows use a 0-based index per category. Most numbers are written with
 * the invariant culture and "0.00", so the decimal separator is always a period whatever the UI
 * culture.
 */
using System;
using System.ComponentModel;
using System.Linq;
using EvveTra.Communication.Datatypes.OfferP2C;
using LordaTia.Storage;
using LordaTia.ViewModel.OfferP2C.Utility;
using LordaTia.ViewModel.Report;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.ViewModel.Utility;
using Newtonsoft.Json.Linq;
namespace LordaTia.ViewModel.OfferP2C;

public partial class EvveTraP2COfferViewModel : XViewModel
{
    #region Save_Methods

    /// <summary>
    /// Writes REPAIR_ENABLED in every case, as "True" or "False" from bool.ToString. Every other
    /// repair, extra-cost and material entry is written only when the proposal is enabled, so a
    /// disabled proposal leaves those keys absent and PullEntryValue falls back to its default for
    /// them.
    /// </summary>
    private void SaveOffer_RepairProposal()
    {
        PushEntryValue( offer.OfferData, "REPAIR_CAT", "REPAIR_ENABLED", EnableRepairProposal.ToString(), null );
        if ( EnableRepairProposal )
        {
            // Each cost line stores the selected list entry's code and text together with the
            // entered amount. TravelTimeFactor supplies the expense code and its text is stored as
            // the quantity.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "FLATRATE_TRAVELTIME", TravelTimeCost.GetSelectedEntryCode(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "VALUE_TRIPTIME_FR", TravelTimeValue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );

            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TRIP_EXPENSE_CODE", TravelTimeFactor.GetSelectedEntryCode(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TRIP_DESCRIPTION", TravelTimeCost.GetSelectedEntryText(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TRIP_QUANTITY", TravelTimeFactor.GetSelectedEntryText(), null );
            // The net figure is derived from the same TravelTimeValue through GetNetPrice with the
            // current getVAT() rate. The entered amount and its converted form are therefore
            // stored side by side.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TRIP_PRICENET", EvveTra.ComputingUtility.GetNetPrice( TravelTimeValue, getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null ); 

            PushEntryValue( offer.OfferData, "REPAIR_CAT", "FLATRATE_WORKTIME", WorkTimeCost.GetSelectedEntryCode(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "VALUE_WORKTIME_FR", WorkTimeValue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );

            // The minutes value is written with the invariant culture but without the "0.00"
            // pattern, so no fixed two decimals are forced.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "WORK_TIME", WorkMinutesValue.ToString( System.Globalization.CultureInfo.InvariantCulture ), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "WORK_DESCRIPTION", WorkTimeCost.GetSelectedEntryText(), null );
            // Unlike the other lines, the work net price is not based on WorkTimeValue. It comes
            // from the selected work entry's additional info, parsed as an invariant decimal.
            // decimal.Parse throws if that text is null or not a number, and the exception stops
            // the rest of this save.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "WORK_PRICENET", EvveTra.ComputingUtility.GetNetPrice( decimal.Parse( WorkTimeCost.GetSelectedEntryAdditionalInfo(), System.Globalization.CultureInfo.InvariantCulture ), getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );

            // The description is stored as typed. The cost and its net conversion use the same
            // two-decimal invariant format as the other lines.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SPECIALCOST_COST", ExtraCostValue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null ); 
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SPECIALCOST_DESC", ExtraCostDescription, null ); 
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SPECIALCOST_PRICENET", EvveTra.ComputingUtility.GetNetPrice( ExtraCostValue, getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null ); 

            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SURCHARGE_CODE", AdditionalCost.GetSelectedEntryCode(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SURCHARGE_CODE_FR", AdditionalCostValue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SURCHARCE_DESCRIPTION", AdditionalCost.GetSelectedEntryText(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "SURCHARGE_PRICENET", EvveTra.ComputingUtility.GetNetPrice( AdditionalCostValue, getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );

            PushEntryValue( offer.OfferData, "REPAIR_CAT", "MEASUREMENT_CODE", MeasurementCost.GetSelectedEntryCode(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "MEASUREMENT_CODE_FR", MeasurementCostValue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "MEASUREMENT_DESCR", MeasurementCost.GetSelectedEntryText(), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "MEASUREMENT_PRICENET", EvveTra.ComputingUtility.GetNetPrice( MeasurementCostValue, getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );

            // One counter numbers the rows of both repeated categories and is reset before the
            // second loop. Each row then forms its own group of entries sharing one sequence. For
            // example, two extra-cost rows produce MORECOST_* entries with sequence 0 and 1.
            int i = 0;
            foreach ( var entry in MoreAdditionalCostEntries )
            {
                // All four fields of a row carry the same index i, which is what PullEntryValue
                // must pass to read that row back.
                PushEntryValue( offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_CODE", entry.CodeInLOV, i );
                PushEntryValue( offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_QUANTITY", entry.Quantity.ToString( System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_DESC", entry.Description, i );
                PushEntryValue( offer.OfferData, "REPAIR_MORECOSTS_CAT", "MORECOST_PRICENET", EvveTra.ComputingUtility.GetNetPrice( entry.Price, getVAT() ).ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );

                i++;
            }

            // The index is reset so material rows also start at 0, independent of how many
            // extra-cost rows were written.
            i = 0;
            foreach (var matEntry in RepairMaterialEntries)
            {
                // A missing unit price counts as 0, so the row is still written with zero-based
                // prices instead of being skipped.
                decimal originalPrice = matEntry.MaterialMaster.UnitPriceAsDecimal ?? 0m;
                // Despite its name, netPrice holds the result of GetGrossPrice on the unit price.
                // It is written as SPARE_PRICE, while the unconverted unit price goes to
                // SPARE_PRICE_NET.
                decimal netPrice      = EvveTra.ComputingUtility.GetGrossPrice( originalPrice, getVAT() );
                // The discount share is Discount divided by the unit price, passed through
                // DoApproximation. It is forced to 0 when the unit price is null or zero, which
                // avoids a division by zero. Example: Discount 2.50 on a unit price of 10.00 gives
                // 0.25 before approximation, a fraction and not a value multiplied by 100.
                decimal discountPerc  = ( matEntry.MaterialMaster.UnitPriceAsDecimal == null ||  matEntry.MaterialMaster.UnitPriceAsDecimal == 0 ) ? 0m : EvveTra.ComputingUtility.DoApproximation( ( matEntry.Discount / matEntry.MaterialMaster.UnitPriceAsDecimal) ?? 1m );
                // Discount is treated as an absolute amount per unit, taken off the unconverted
                // unit price and then multiplied by the quantity. Example: 10.00 - 2.50 = 7.50 per
                // unit, and with quantity 3 the row total is 22.50.
                decimal discPrice     = originalPrice - matEntry.Discount;
                decimal totPrice      = discPrice * matEntry.Quantity;

                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "MATERIAL_KEY", matEntry.MaterialMaster.MaterialKey, i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "SPARE_PRICE", netPrice.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "DISCOUNT", matEntry.Discount.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "QUANTITY", matEntry.Quantity.ToString( System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "SPARE_PRICE_NET", originalPrice.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "DISCOUNT_PERC", discountPerc.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "SPARE_PRICE_WITHDISCOUNT_NET", discPrice.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                PushEntryValue( offer.OfferData, "OFFER_SPARE_REPAIR_CAT", "SPARE_TOT_SINGLE_NET", totPrice.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), i );
                i++;
            }

            // The totals are read from RepairProp as it currently stands and are not summed from
            // the rows pushed above. They match those rows only if RepairProp was updated from the
            // same values.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TOTAL_REPAIR_COST", RepairProp.TotNet.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TOTAL_REPAIR_VAT", RepairProp.Vatvalue.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );        // value of vat
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TOTAL_REPAIR_COST_WITH_VAT", RepairProp.TotGross.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );
            // The rounded gross total is stored as its own entry beside the unrounded
            // TOTAL_REPAIR_COST_WITH_VAT.
            PushEntryValue( offer.OfferData, "REPAIR_CAT", "TOTAL_REPAIRCOSTWITHVAT5C", RepairProp.TotGrossRounded.ToString( "0.00", System.Globalization.CultureInfo.InvariantCulture ), null );
        }
    }

    /// <summary>
    /// Writes OFFER_OWNERSHIP and then one block of twelve fields per contact panel, each block
    /// under its own category with identical field names and a null sequence. Four blocks are
    /// written every time. The deviated-address block is written only when IsShowDeviatedAddress is
    /// set.
    /// </summary>
    private void SaveOffer_Contacts()
    {
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "OFFER_OWNERSHIP", OfferOwnerShip, null );
        //payee
        PushEntryValue( offer.OfferData, "BILL_ADDR", "FIRST_NAME", InvoiceContactPanel.Contact.ContactInformation.FirstName, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "LAST_NAME", InvoiceContactPanel.Contact.ContactInformation.LastName, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "STREET", InvoiceContactPanel.Contact.ContactInformation.Street, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "HOUSENR", InvoiceContactPanel.Contact.ContactInformation.HouseNr, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "ZIP", InvoiceContactPanel.Contact.ContactInformation.Zipcode, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "CITY", InvoiceContactPanel.Contact.ContactInformation.City, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "PHONE", InvoiceContactPanel.Contact.ContactInformation.Phone, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "PHONE2", InvoiceContactPanel.Contact.ContactInformation.Phone2, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "PHONE3", InvoiceContactPanel.Contact.ContactInformation.Phone3, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "EMAIL", InvoiceContactPanel.Contact.ContactInformation.Email, null );
        PushEntryValue( offer.OfferData, "BILL_ADDR", "CONTACTNR", InvoiceContactPanel.Contact.Reference, null );
        // INSERT_CHANGE carries the panel's insert/update choice only when the panel is editable.
        // A read-only panel stores an empty string here, so the key exists but holds no choice.
        PushEntryValue( offer.OfferData, "BILL_ADDR", "INSERT_CHANGE", InvoiceContactPanel.Editable ? InvoiceContactPanel.InsertUpdateChoice : "", null );

        //customer
        PushEntryValue( offer.OfferData, "CUST_ADDR", "FIRST_NAME", CustomerContactPanel.Contact.ContactInformation.FirstName, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "LAST_NAME", CustomerContactPanel.Contact.ContactInformation.LastName, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "STREET", CustomerContactPanel.Contact.ContactInformation.Street, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "HOUSENR", CustomerContactPanel.Contact.ContactInformation.HouseNr, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "ZIP", CustomerContactPanel.Contact.ContactInformation.Zipcode, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "CITY", CustomerContactPanel.Contact.ContactInformation.City, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "PHONE", CustomerContactPanel.Contact.ContactInformation.Phone, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "PHONE2", CustomerContactPanel.Contact.ContactInformation.Phone2, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "PHONE3", CustomerContactPanel.Contact.ContactInformation.Phone3, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "EMAIL", CustomerContactPanel.Contact.ContactInformation.Email, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "CONTACTNR", CustomerContactPanel.Contact.Reference, null );
        PushEntryValue( offer.OfferData, "CUST_ADDR", "INSERT_CHANGE", CustomerContactPanel.Editable ? CustomerContactPanel.InsertUpdateChoice : "", null );

        //owner
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "FIRST_NAME", OwnerContactPanel.Contact.ContactInformation.FirstName, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "LAST_NAME", OwnerContactPanel.Contact.ContactInformation.LastName, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "STREET", OwnerContactPanel.Contact.ContactInformation.Street, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "HOUSENR", OwnerContactPanel.Contact.ContactInformation.HouseNr, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "ZIP", OwnerContactPanel.Contact.ContactInformation.Zipcode, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "CITY", OwnerContactPanel.Contact.ContactInformation.City, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "PHONE", OwnerContactPanel.Contact.ContactInformation.Phone, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "PHONE2", OwnerContactPanel.Contact.ContactInformation.Phone2, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "PHONE3", OwnerContactPanel.Contact.ContactInformation.Phone3, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "EMAIL", OwnerContactPanel.Contact.ContactInformation.Email, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "CONTACTNR", OwnerContactPanel.Contact.Reference, null );
        PushEntryValue( offer.OfferData, "OWNER_ADDR", "INSERT_CHANGE", OwnerContactPanel.Editable ? OwnerContactPanel.InsertUpdateChoice : "", null );

        //caretaker
        PushEntryValue( offer.OfferData, "CARE_ADDR", "FIRST_NAME", CaretakerContactPanel.Contact.ContactInformation.FirstName, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "LAST_NAME", CaretakerContactPanel.Contact.ContactInformation.LastName, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "STREET", CaretakerContactPanel.Contact.ContactInformation.Street, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "HOUSENR", CaretakerContactPanel.Contact.ContactInformation.HouseNr, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "ZIP", CaretakerContactPanel.Contact.ContactInformation.Zipcode, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "CITY", CaretakerContactPanel.Contact.ContactInformation.City, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "PHONE", CaretakerContactPanel.Contact.ContactInformation.Phone, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "PHONE2", CaretakerContactPanel.Contact.ContactInformation.Phone2, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "PHONE3", CaretakerContactPanel.Contact.ContactInformation.Phone3, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "EMAIL", CaretakerContactPanel.Contact.ContactInformation.Email, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "CONTACTNR", CaretakerContactPanel.Contact.Reference, null );
        PushEntryValue( offer.OfferData, "CARE_ADDR", "INSERT_CHANGE", CaretakerContactPanel.Editable ? CaretakerContactPanel.InsertUpdateChoice : "", null );

        //deviated
        if( IsShowDeviatedAddress )
        {
            // When the deviated address is hidden, no DEVIA_ADDR entries are written at all, not
            // even empty ones. Reading them back then yields PullEntryValue's default.
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "FIRST_NAME", DeviatedContactPanel.Contact.ContactInformation.FirstName, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "LAST_NAME", DeviatedContactPanel.Contact.ContactInformation.LastName, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "STREET", DeviatedContactPanel.Contact.ContactInformation.Street, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "HOUSENR", DeviatedContactPanel.Contact.ContactInformation.HouseNr, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "ZIP", DeviatedContactPanel.Contact.ContactInformation.Zipcode, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "CITY", DeviatedContactPanel.Contact.ContactInformation.City, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "PHONE", DeviatedContactPanel.Contact.ContactInformation.Phone, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "PHONE2", DeviatedContactPanel.Contact.ContactInformation.Phone2, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "PHONE3", DeviatedContactPanel.Contact.ContactInformation.Phone3, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "EMAIL", DeviatedContactPanel.Contact.ContactInformation.Email, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "CONTACTNR", DeviatedContactPanel.Contact.Reference, null );
            PushEntryValue( offer.OfferData, "DEVIA_ADDR", "INSERT_CHANGE", DeviatedContactPanel.Editable ? DeviatedContactPanel.InsertUpdateChoice : "", null );
        }
    }

    /// <summary>
    /// Writes the single-valued main-page fields under MT_OFFER_P2C: tax rate, report language, the
    /// selected appliance options, purchase date, facility data and the general remark.
    /// </summary>
    private void SaveOffer_MainPage()
    {
        // The VAT rate is written with the invariant culture but no fixed pattern, so its number
        // of decimals depends on the value itself.
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "TAX_RATE", getVAT().ToString( System.Globalization.CultureInfo.InvariantCulture ), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "REPORT_LANGUAGE", this.P2CReportLanguage, null );
        // The GT_ constants serve directly as field names, and only the code of each selected
        // entry is stored, not its text.
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_VOLTAGE, ElectricVoltage.GetSelectedEntryCode(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_CONNECTION, ElectricConnection.GetSelectedEntryCode(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_NORM, ElectricNorm.GetSelectedEntryCode(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_DOORSTOP, ElectricDoorStop.GetSelectedEntryCode(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_IMAGEPLATES, ImageCoockingPlate.GetSelectedEntryCode(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, GT_APPLIANCECOLOR, ApplianceColor.GetSelectedEntryCode(), null );
        DateTime? purchaseDate = WcTaskSE.AppliancePurchaseDate;
        // A missing purchase date becomes an empty string rather than leaving the entry out. The
        // period is a literal in this custom format, so the day, month and year are always
        // separated by periods.
        string appliancepurchasedate = purchaseDate.HasValue ? purchaseDate.Value.ToString( "dd.MM.yyyy" ) : string.Empty;
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "APPLIANCE_PURCHASEDATE", appliancepurchasedate, null );

        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_NAME", FacilityData.ManagerName, null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_PHONE", FacilityData.ManagerPhone, null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_ADDRESS", FacilityData.ManagerAddress, null );
        // The out-of-order flag is stored as bool.ToString text, "True" or "False".
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "APPLIANCE_OUTOFORDER", FacilityData.ApplOutOfOrder.ToString(), null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "ORDERINGPARTY", FacilityData.OrderingParty, null );
        PushEntryValue( offer.OfferData, MT_OFFER_P2C, "OFFER_REMARK", OfferGeneralRemark, null );
    }
    /// <summary>
    /// Appends one new entry to the given offer's list. No check is made for an existing entry with
    /// the same category, fieldname and sequence, so repeated pushes add duplicates rather than
    /// overwrite.
    /// </summary>
    protected void PushEntryValue( MOfferP2C o, string category, string fieldname, string fieldvalue, int? sequence = null )
    {
        o.Entries.Add( new MOfferP2CEntry()
        {
            Category   = category,
            Fieldname  = fieldname,
            Fieldvalue = fieldvalue,
            Sequence   = sequence
        } );
    }
    /// <summary>
    /// Does a linear search for the first entry whose category, fieldname and sequence all match.
    /// Because the sequence is compared as int?, a null sequence matches only entries pushed with
    /// null. For example, passing "REPAIR_MORECOSTS_CAT", "MORECOST_CODE" and 1 reads the second
    /// extra-cost row's code. The parameter named offer hides the field of the same name within
    /// this method.
    /// </summary>
    protected string PullEntryValue( MOfferP2C offer, string category, string fieldname, int? sequence = null, string defaultValueIfMissing = "" )
    {
        var entry = offer.Entries.FirstOrDefault( re => ( re.Category == category ) && ( re.Fieldname == fieldname ) && ( re.Sequence == sequence ) );
        // The default is returned only when no entry matches or its value is null. A stored empty
        // string counts as present and is returned unchanged.
        if( ( entry == null ) || ( entry.Fieldvalue == null ) )
        {
            return defaultValueIfMissing;
        }
        return entry.Fieldvalue;
    }
    #endregion Save_Methods
}
