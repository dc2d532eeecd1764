using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Report
{
    /// <summary>
    /// Field keys (F_) and category keys (C_) used in service report data, plus one serialised
    /// property. Some keys have the same text under different names, so a value on its own does not
    /// show which constant produced it.
    /// </summary>
    [XmlInclude(typeof(BindableBase))]
    public class MServiceEngineerReportConstants : BindableBase, IBean
    {
        /// <summary>
        /// Used to join key parts; a key that itself contains "_" cannot be split back apart on
        /// this character without ambiguity.
        /// </summary>
        public const String SEPARATOR = "_";
        /// <summary>
        /// The literal text "null", kept apart from a real null reference.
        /// </summary>
        public const String NULL_SEQ = "null";

        /// <summary>
        /// A dash placeholder, not an empty string.
        /// </summary>
        public const String C_EMPTY = "-";
        public const String F_FIXPRICE = "FIX_PRICE";
        public const String F_BACODE_LOV = "BACODE_LOV";

        public const String F_CONTRACT_NR = "CONTRACT_NR";
        public const String F_CONTRACT_TYPE = "CONTRACT_TYPE";
        public const String F_LAYOUT_TYPE = "LAYOUT_TYPE";

        public const String F_SAR_WORK_REPORT = "WORK_REPORT";
        public const String F_SAR_CUSTOMER_DESCRIPTION = "CUSTOMER_DESCRIPTION";
        public const String F_SAR_PROBABLE_CAUSE = "PROBABLE_CAUSE";
        public const String F_SAR_SOLUTION = "SOLUTION";
        public const String F_SAR_COMPLIANT_CODE = "COMPLIANT_CODE";
        public const String F_SAR_REPAIR_CODE = "REPAIR_CODE";
        public const String F_SAR_REPAIR_TEXT = "REPAIR_TEXT";
        public const String F_APPLIANCEINFOCONFIRMED = "APPLIANCEINFOCONFIRMED";
        public const String F_USED_VANSTOCK = "USED_VANSTOCK";

        /// <summary>
        /// The constant name does not match its value; callers go by the value "SAR_PD_CODE".
        /// </summary>
        public const String F_DAMAGE_LOV_CODE = "SAR_PD_CODE";

        public const String F_SAR_FC_CODE = "FC_CODE";

        /// <summary>
        /// BILLING_CODE
        /// <para></para>
        /// </summary>
        public const String F_BENL_BILLING_CODE = "BILLING_CODE";

        /// <summary>
        /// SAR_VAT_NR
        /// <para></para>
        /// </summary>
        public const String F_BENL_VAT_NR = "SAR_VAT_NR";

        /// <summary>
        /// SAR_PEPPOLID
        /// <para></para>
        /// </summary>
        public const String F_BENL_PEPPOLID = "SAR_PEPPOLID";

        /// <summary>
        /// SERVICE_TYPE
        /// </summary>
        public const String F_SAR_SERVICETYPE = "SERVICE_TYPE";

        /// <summary>
        /// The CH keys here have no BENL counterpart shown, so country-specific code must choose
        /// the key itself.
        /// </summary>
        public const String F_CH_SAR_TRIPEXP_AMOUNT = "TRIPEXP_AMOUNT";
        public const String F_CH_SAR_TRIPEXP_CODE = "TRIPEXP_CODE";
        /// <summary>
        /// Another constant, F_SAR_SPECIALCOST_COST, holds "SPECCOST_COST"; the two names are
        /// similar but their values differ.
        /// </summary>
        public const String F_CH_SAR_SPECIALCOST_COST = "SAR_SPECIALCOST_COST";

        /// <summary>
        /// SAR_LANG
        /// need to show : 1/2/3
        /// <para></para>
        /// </summary>
        public const String F_SAR_LANG = "SAR_LANG";

        /// <summary>
        /// PROBLEM_DESC
        /// <para></para>
        /// </summary>
        public const String F_SAR_PROBLEMDESC = "PROBLEM_DESC";

        /// <summary>
        /// WORK TIME
        /// <para></para>
        /// </summary>
        public const String F_CH_SAR_WORKTIME = "WORK TIME";

        /// <summary>
        /// The value differs from the constant name; compare against "PIQUET".
        /// </summary>
        public const String F_CH_SAR_SUPPORT = "PIQUET";
        public const String F_CH_SAR_SUPP_FR_CODE = "PIQUET_FRCODE";

        /// <summary>
        /// TRAVEL TIME
        /// <para></para>
        /// (BENL : TRAVEL_TIME)
        /// </summary>
        public const String F_CH_SAR_TRAVEL_TIME = "TRAVEL TIME";

        /// <summary>
        /// TRIP_FRCODE
        /// </summary>
        public const String F_CH_SAR_TRIP_FR = "TRIP_FRCODE";

        /// <summary>
        /// EXTRA_TEXT
        /// </summary>
        public const String F_CH_SAR_EXTRA_TEXT = "EXTRA_TEXT";

        /// <summary>
        /// WORK_TIME
        /// <para>CH : WORK TIME</para>
        /// </summary>
        public const String F_BENL_SAR_WORK_TIME = "WORK_TIME";

        /// <summary>
        /// TRAVEL_TIME
        /// <para>CH : TRAVEL TIME</para>
        /// </summary>
        public const String F_BENL_SAR_TRAVELTIME = "TRAVEL_TIME";

        /// <summary>
        /// SEND_PDF_VIA_EMAIL
        /// </summary>
        public const String F_SAR_SEND_PDF_VIA_EMAIL = "SEND_PDF_VIA_EMAIL";

        /// <summary>
        /// IS_ALREADY_SENT_PDF_VIA_EMAIL
        /// </summary>
        public const String F_SAR_IS_ALREADY_SENT_PDF_VIA_EMAIL = "IS_ALREADY_SENT_PDF_VIA_EMAIL";

        /// <summary>
        /// EMAIL_PDF_ADDRESS
        /// </summary>
        public const String F_SAR_EMAIL_PDF_ADDRESS = "EMAIL_PDF_ADDRESS";

        /// <summary>
        /// PRINTED_ONCE_DE
        /// </summary>
        public const String F_DE_PRINTED_ONCE = "PRINTED_ONCE_DE";

        /// <summary>
        /// Differs from F_FIXPRICE ("FIX_PRICE"); the two must not be swapped.
        /// </summary>
        public const String F_FIX_PRICEAMOUNT = "FIXPRICE_AMOUNT";

        public const String F_INFOFORPLANNERS = "INFO_FOR_PLANNERS";

        public const String F_SIGNATURE_TIMESTAMP = "SIGNATURE_TIMESTAMP";
        /// <summary>
        /// A category key, unlike the field keys around it.
        /// </summary>
        public const String C_SAR_COMMON = "SAR_CAT";
        public const String F_REPORT_TYPE = "REPORT_TYPE";

        #region fields_contacInfo

        /// <summary>
        /// Contact categories; the field keys below are the same for each of the three addresses,
        /// so a field is only unique together with its category.
        /// </summary>
        public const String C_CNT_BILLADDR = "BILL_ADDR";
        public const String C_CNT_CUSTADDR = "CUST_ADDR";
        public const String C_CNT_OWNERADDR = "OWNER_ADDR";
        public const String F_SAR_CNT_FIRSTNAME = "FIRST_NAME";
        public const String F_SAR_CNT_LASTNAME = "LAST_NAME";
        public const String F_SAR_CNT_STREET = "STREET";
        public const String F_SAR_CNT_HOUSENR = "HOUSENR";
        public const String F_SAR_CNT_ZIP = "ZIP";
        public const String F_SAR_CNT_CITY = "CITY";
        public const String F_SAR_CNT_PHONE = "PHONE";
        public const String F_SAR_CNT_PHONE2 = "PHONE2";
        public const String F_SAR_CNT_PHONE3 = "PHONE3";
        public const String F_SAR_CNT_EMAIL = "EMAIL";
        public const String F_SAR_CNT_CONTACTNR = "CONTACTNR";
        public const String F_SAR_CNT_INSERT_CHANGE = "INSERT_CHANGE";

        #endregion fields_contacInfo

        #region fields_cost

        /// <summary>
        /// COSTS_CAT
        /// FieldName = [COSTS_CAT]
        /// </summary>
        public const String C_SAR_COSTS = "COSTS_CAT";

        /// <summary>
        /// WORK_TOTAL_PRICE
        /// </summary>
        public const String F_SAR_WORK_TOTAL_PRICE = "WORK_TOTAL_PRICE";

        /// <summary>
        /// WORK_UNITS_PRECISE
        /// </summary>
        public const String F_SAR_WORK_UNITS_PRECISE = "WORK_UNITS_PRECISE";

        /// <summary>
        /// WORK_UNITS
        /// </summary>
        public const String F_SAR_WORK_UNITS = "WORK_UNITS";

        /// <summary>
        /// WORK_COST_CODE
        /// </summary>
        public const String F_SAR_WORK_COST_CODE = "WORK_COST_CODE";

        /// <summary>
        /// REPAIR_UNITS_CODE
        /// </summary>
        public const String F_SAR_REPAIR_UNITS_CODE = "REPAIR_UNITS_CODE";

        /// <summary>
        /// TRAVEL_TOTAL_PRICE
        /// </summary>
        public const String F_SAR_TRAVEL_TOTAL_PRICE = "TRAVEL_TOTAL_PRICE";

        /// <summary>
        /// TRAVEL_TOTAL_CODE
        /// </summary>
        public const String F_SAR_TRAVEL_CODE = "TRAVEL_TOTAL_CODE";

        /// <summary>
        /// VEHICLE_COST
        /// </summary>
        public const String F_SAR_VEHICLE_PRICE = "VEHICLE_COST";

        /// <summary>
        /// VEHICLE_COST_CODE
        /// </summary>
        public const String F_SAR_VEHICLE_CODE = "VEHICLE_COST_CODE";

        /// <summary>
        /// SPECIALTRAVEL_TOTAL_PRICE
        /// </summary>
        public const String F_SAR_SPECIALTAVEL_PRICE = "SPECIALTRAVEL_TOTAL_PRICE";

        /// <summary>
        /// SPECIALTRAVEL_TOTAL_CODE
        /// </summary>
        public const String F_SAR_SPECIALTAVEL_CODE = "SPECIALTRAVEL_TOTAL_CODE";

        /// <summary>
        /// ADDITIONAL_COST
        /// </summary>
        public const String F_SAR_ADDITIONAL_PRICE = "ADDITIONAL_COST";

        /// <summary>
        /// ADDITIONAL_COST_TYPE
        /// </summary>
        public const String F_SAR_ADDITIONAL_COST_TYPE = "ADDITIONAL_COST_TYPE";

        /// <summary>
        /// ADDITIONAL_COST_AMOUNT
        /// </summary>
        public const String F_SAR_ADDITIONAL_COST_AMT = "ADDITIONAL_COST_AMOUNT";

        /// <summary>
        /// ADDITIONAL_COST_CODE
        /// </summary>
        public const String F_SAR_ADDITIONAL_COST_CODE = "ADDITIONAL_COST_CODE";

        /// <summary>
        /// MATERIALS_COST
        /// </summary>
        public const String F_SAR_SPARE_MATERIALS_COST = "MATERIALS_COST";

        /// <summary>
        /// BRUTTO
        /// </summary>
        public const String F_COST_BRUTTO = "BRUTTO";

        /// <summary>
        /// DISCOUNT
        /// </summary>
        public const String F_COST_DISCOUNT = "DISCOUNT";

        /// <summary>
        /// MATERIAL_DISCOUNT
        /// </summary>
        public const String F_COST_MATERIALDISCOUNT = "MATERIAL_DISCOUNT";

        /// <summary>
        /// EXCL
        /// </summary>
        public const String F_COST_EXCL = "EXCL";

        /// <summary>
        /// INCL
        /// </summary>
        public const String F_COST_INCL = "INCL";

        /// <summary>
        /// VARIABLE_NET
        /// <para></para>
        /// </summary>
        public const String F_COST_VARIABLE_NET = "VARIABLE_NET";

        /// <summary>
        /// UNVARIABLE_NET
        /// <para></para>
        /// </summary>
        public const String F_COST_UNVARIABLE_NET = "UNVARIABLE_NET";

        /// <summary>
        /// TAX
        /// </summary>
        public const String F_COST_TAX = "TAX";

        /// <summary>
        /// TAX_RATE
        /// </summary>
        public const String F_COST_TAX_RATE = "TAX_RATE";

        /// <summary>
        /// CURRENCY
        /// <para></para>
        /// </summary>
        public const String F_COST_CURR = "CURRENCY";

        /// <summary>
        /// AUTHORIZATION_NR
        /// </summary>
        public const String F_COST_AUTHORIZATION_NR = "AUTHORIZATION_NR";

        /// <summary>
        /// TOTAL_PRICE
        /// </summary>
        public const String F_CH_SAR_COSTS_TOTAL_PRICE = "TOTAL_PRICE";

        /// <summary>
        /// WORK_PRICE
        /// </summary>
        public const String F_CH_SAR_COSTS_WORK_PRICE = "WORK_PRICE";

        /// <summary>
        /// TRAVEL_SURCHARGE
        /// </summary>
        public const String F_SAR_COSTS_TRAVEL_SURCHARGE = "TRAVEL_SURCHARGE";

        /// <summary>
        /// WORK_SURCHARGE
        /// </summary>
        public const String F_SAR_COSTS_WORK_SURCHARGE = "WORK_SURCHARGE";

        /// <summary>
        /// TRAVEL_DISCOUNT
        /// </summary>
        public const String F_SAR_COSTS_TRAVEL_DISCOUNT = "TRAVEL_DISCOUNT";

        /// <summary>
        /// WORK_DISCOUNT
        /// </summary>
        public const String F_SAR_COSTS_WORK_DISCOUNT = "WORK_DISCOUNT";

        /// <summary>
        /// DISCOUNT_REASON
        /// </summary>
        public const String F_DISCOUNT_REASON = "DISCOUNT_REASON";

        #endregion fields_cost

        /// <summary>
        /// CASH_BOOK_CAT
        /// FieldName = [CASH_BOOK_CAT]
        /// </summary>
        public const String C_CASH_BOOK = "CASH_BOOK_CAT";

        /// <summary>
        /// PAYMENT_METHOD
        /// </summary>
        public const String F_PAYMENT_METHOD = "PAYMENT_METHOD";

        /// <summary>
        /// AMOUNT
        /// </summary>
        public const String F_AMOUNT = "AMOUNT";

        /// <summary>
        /// SPARE_PART
        /// FieldName = [SPARE_PART]
        /// </summary>
        public const String C_SAR_SPAREPART = "SPARE_PART";

        /// <summary>
        /// MATERIALNR
        /// </summary>
        public const String F_SAR_SPARE_MATERIALNR = "MATERIALNR";

        /// <summary>
        /// QUANTITY
        /// </summary>
        public const String F_SAR_SPARE_QUANTITY = "QUANTITY";

        /// <summary>
        /// UNIT_PRICE_NO_DISCOUNT
        /// </summary>
        public const String F_SAR_SPARE_UNITPRICE_NO_DISCOUNT = "UNIT_PRICE_NO_DISCOUNT";

        /// <summary>
        /// UNIT_PRICE
        /// </summary>
        public const String F_SAR_SPARE_UNITPRICE = "UNIT_PRICE";

        /// <summary>
        /// DISCOUNT
        /// </summary>
        public const String F_SAR_SPARE_DISCOUNT = "DISCOUNT";

        /// <summary>
        /// IN_LAST_VISIT
        /// <para></para>
        /// </summary>
        public const String F_SAR_SPARE_CURRVISIT = "IN_LAST_VISIT";

        /// <summary>
        /// NEW_ADDED_MRIC
        /// </summary>
        public const String F_SAR_SPARE_MRICNEW = "NEW_ADDED_MRIC";

        /// <summary>
        /// USED_GUID
        /// </summary>
        public const String F_SAR_SPARE_GUID = "USED_GUID";

        /// <summary>
        /// USED_DESCRIPTION
        /// </summary>
        public const String F_SAR_SPARE_DESCRIPTION = "USED_DESCRIPTION";

        /// <summary>
        /// MATERIALLIST_CONFIRMED
        /// FieldName = [MATERIALLIST_CONFIRMED]
        /// </summary>
        public const String F_MATERIALLIST_CONFIRM = "MATERIALLIST_CONFIRMED";

        #region fields_SSR

        /// <summary>
        /// TASK_EXTID2
        /// FieldName = [TASK_EXTID2]
        /// </summary>
        public const String F_SSR_TASK_EXTID2 = "TASK_EXTID2";

        /// <summary>
        /// INVOICELANGUAGE
        /// FieldName = [INVOICELANGUAGE]
        /// </summary>
        public const String F_SSR_INVOICELANGUAGE = "INVOICELANGUAGE";

        /// <summary>
        /// CUSTOMERLANGUAGE
        ///  FieldName = [CUSTOMERLANGUAGE]
        /// </summary>
        public const String F_SSR_CUSTOMERLANGUAGE = "CUSTOMERLANGUAGE";

        /// <summary>
        /// OWNERLANGUAGE
        /// FieldName = [OWNERLANGUAGE]
        /// </summary>
        public const String F_SSR_OWNERLANGUAGE = "OWNERLANGUAGE";

        /// <summary>
        /// CARELANGUAGE
        /// FieldName = [CARELANGUAGE]
        /// </summary>
        public const String F_SSR_CARELANGUAGE = "CARELANGUAGE";

        /// <summary>
        /// ORIGINAL_SOR_ID
        /// FieldName = [ORIGINAL_SOR_ID]
        /// </summary>
        public const String F_SSR_ORIGINALSOR_ID = "ORIGINAL_SOR_ID";

        #endregion fields_SSR

        #region fields_MeasureCost

        /// <summary>
        /// MEASURECOST_CAT
        /// </summary>
        public const String C_CH_MEASURECOST = "MEASURECOST_CAT";

        /// <summary>
        /// MEASURECOST_FRCODE
        /// </summary>
        public const String F_CH_MEASUREMENTCOST_FRCODE = "MEASURECOST_FRCODE";

        /// <summary>
        /// MEASURECOST_FRAMOUNT
        /// </summary>
        public const String F_CH_MEASURECOST_FRAMOUNT = "MEASURECOST_FRAMOUNT";

        #endregion fields_MeasureCost

        #region fields_Spart_MoreCosts

        /// <summary>
        /// SAR_MORECOSTSSAR_CAT
        /// </summary>
        public const String C_CH_SAR_MORECOSTSSAR = "SAR_MORECOSTSSAR_CAT";

        /// <summary>
        /// MATERIALNR
        /// </summary>
        public const String F_CH_SAR_MORECOST_MATERIALNR = "MATERIALNR";

        /// <summary>
        /// QUANTITY
        /// </summary>
        public const String F_CH_SAR_MORECOST_QUANTITY = "QUANTITY";

        /// <summary>
        /// UNIT_PRICE
        /// </summary>
        public const String F_CH_SAR_MORECOST_UNITPRICE = "UNIT_PRICE";

        #endregion fields_Spart_MoreCosts

        #region   field_ADDCOST

        /// <summary>
        /// ADDCOST_CAT
        /// </summary>
        public const String C_CH_SAR_ADDCOST = "ADDCOST_CAT";

        /// <summary>
        /// SAR_ADDCOST_FR_AMOUNT
        /// </summary>
        public const String F_CH_SAR_ADDCOST_FR_AMOUNT = "SAR_ADDCOST_FR_AMOUNT";

        /// <summary>
        /// ADDCOST_FRCODE
        /// </summary>
        public const String F_CH_ADDCOST_FRCODE = "ADDCOST_FRCODE";

        #endregion field_ADDCOST

        #region fields_IxdalinAccount

        /// <summary>
        /// ACCOUNT
        /// </summary>
        public const String C_BX_ACCOUNT_TYPE = "ACCOUNT";

        /// <summary>
        /// CNTR_TYPE
        /// </summary>
        public const String F_BX_CONTRACT_TYPE = "CNTR_TYPE";

        /// <summary>
        /// CNTR_NR
        /// </summary>
        public const String F_BX_CONTRACT_NR = "CNTR_NR";

        /// <summary>
        /// IS_ACCOUNT
        /// </summary>
        public const String F_BX_IS_CONTRACT = "IS_ACCOUNT";

        #endregion fields_IxdalinAccount

        #region fields_JobCode

        /// <summary>
        /// JOBCODE_CAT
        /// </summary>
        public const String C_CH_SAR_JOBCODE = "JOBCODE_CAT";

        /// <summary>
        /// JOBCODE
        /// </summary>
        public const String F_CH_SAR_JOBCODE = "JOBCODE";

        #endregion fields_JobCode

        #region fields_SpecialCost

        /// <summary>
        /// 校验的时候，特殊费用的材料号必须为781911300041
        /// </summary>
        public const String F_SAR_SPECIALCOST_SPARE_PART = "781911300041";

        /// <summary>
        /// SPECCOST_COST
        /// </summary>
        public const String F_SAR_SPECIALCOST_COST = "SPECCOST_COST";

        /// <summary>
        /// SPECCOST_DESC
        /// </summary>
        public const String F_SAR_SPECIALCOST_DESC = "SPECCOST_DESC";

        #endregion fields_SpecialCost

        #region fields_other

        /// <summary>
        /// NOTICE_CAT
        /// </summary>
        public const String C_NOTICE = "NOTICE_CAT";

        /// <summary>
        /// NOTICE_TEXT
        /// </summary>
        public const String F_NOTICE = "NOTICE_TEXT";

        /// <summary>
        /// PEX_REPORT
        /// FieldName = [PEX_REPORT]
        /// </summary>
        public const String C_PEX_REPORT = "PEX_REPORT";

        /// <summary>
        /// AUTHORIZED_BY
        /// </summary>
        public const String F_AUTHORIZED_BY = "AUTHORIZED_BY";

        /// <summary>
        /// OLD_APPLIANCE_DEALER
        /// </summary>
        public const String F_OLD_APPLIANCE_DEALER = "OLD_APPLIANCE_DEALER";

        /// <summary>
        /// OLD_APPLIANCE_DEALER_CITY
        /// </summary>
        public const String F_OLD_APPLIANCE_DEALER_CITY = "OLD_APPLIANCE_DEALER_CITY";

        /// <summary>
        /// OLD_APPLIANCE_DEALER_ZIP
        /// </summary>
        public const String F_OLD_APPLIANCE_DEALER_ZIP = "OLD_APPLIANCE_DEALER_ZIP";

        /// <summary>
        /// RETURN_WAY
        /// </summary>
        public const String F_RETURN_WAY = "RETURN_WAY";

        /// <summary>
        /// RETURN_WAY_DESC
        /// </summary>
        public const String F_RETURN_WAY_DESC = "RETURN_WAY_DESC";

        /// <summary>
        /// NEW_APPLIANCE_12NC
        /// </summary>
        public const String F_NEW_APPLIANCE_12NC = "NEW_APPLIANCE_12NC";

        /// <summary>
        /// NEW_APPLIANCE_COMMCODE
        /// </summary>
        public const String F_NEW_APPLIANCE_COMMCODE = "NEW_APPLIANCE_COMMCODE";

        /// <summary>
        /// NEW_APPLIANCE_COLOR
        /// </summary>
        public const String F_NEW_APPLIANCE_COLOR = "NEW_APPLIANCE_COLOR";

        /// <summary>
        /// NEW_APPLIANCE_SURCHARGE
        /// </summary>
        public const String F_NEW_APPLIANCE_SURCHARGE = "NEW_APPLIANCE_SURCHARGE";

        /// <summary>
        /// NEW_APPLIANCE_SERIALNR
        /// </summary>
        public const String F_NEW_APPLIANCE_SERIALNR = "NEW_APPLIANCE_SERIALNR";

        /// <summary>
        /// DELIVERY_TYPE
        /// </summary>
        public const String F_DELIVERY_TYPE = "DELIVERY_TYPE";

        /// <summary>
        /// DELIVERY_TYPE_DESC
        /// </summary>
        public const String F_DELIVERY_TYPE_DESC = "DELIVERY_TYPE_DESC";

        /// <summary>
        /// DEFECT_ON_PARTS
        /// <para>
        ///  0:no, 1:yes
        /// </para>
        /// </summary>
        public const String F_DEFECT_ON_PARTS = "DEFECT_ON_PARTS";

        /// <summary>
        /// DEFECT_ON_APPLIANCE
        /// <para>
        /// 0:no, 1:yes
        /// </para>
        /// </summary>
        public const String F_DEFECT_ON_APPLIANCE = "DEFECT_ON_APPLIANCE";

        /// <summary>
        /// REMARKS
        /// </summary>
        public const String F_REMARKS = "REMARKS";

        /// <summary>
        /// EXCHANGE_REASON
        /// </summary>
        public const String F_EXCHANGE_REASON = "EXCHANGE_REASON";

        /// <summary>
        /// EXCHANGE_REASON_DESC
        /// </summary>
        public const String F_EXCHANGE_REASON_DESC = "EXCHANGE_REASON_DESC";

        /// <summary>
        /// MISSING_SPARE_1_12NC
        /// </summary>
        public const String F_MISSING_SPARE_1_12NC = "MISSING_SPARE_1_12NC";

        /// <summary>
        /// MISSING_SPARE_1_DESC
        /// </summary>
        public const String F_MISSING_SPARE_1_DESC = "MISSING_SPARE_1_DESC";

        /// <summary>
        /// MISSING_SPARE_2_12NC
        /// </summary>
        public const String F_MISSING_SPARE_2_12NC = "MISSING_SPARE_2_12NC";

        /// <summary>
        /// MISSING_SPARE_2_DESC
        /// </summary>
        public const String F_MISSING_SPARE_2_DESC = "MISSING_SPARE_2_DESC";

        /// <summary>
        /// MISSING_SPARE_3_12NC
        /// </summary>
        public const String F_MISSING_SPARE_3_12NC = "MISSING_SPARE_3_12NC";

        /// <summary>
        /// MISSING_SPARE_3_DESC
        /// </summary>
        public const String F_MISSING_SPARE_3_DESC = "MISSING_SPARE_3_DESC";

        /// <summary>
        /// SPAREPART_NEEDED_NOTICE_TEXT
        /// </summary>
        public const String F_SPARENEEDENOTICETEXT = "SPAREPART_NEEDED_NOTICE_TEXT";

        /// <summary>
        /// NEW_APPOINTMENT_START
        /// </summary>
        public const String F_NEWAPPOINTMENTSTART = "NEW_APPOINTMENT_START";

        /// <summary>
        /// NEW_APPOINTMENT_END
        /// </summary>
        public const String F_NEWAPPOINTMENTEND = "NEW_APPOINTMENT_END";

        #endregion fields_other

        /// <summary>
        /// The only instance data in this class; all the keys above are compile-time constants and
        /// are not serialised.
        /// </summary>
        private Int32 _X;
        [XmlElement(ElementName = "X")]
        public Int32 X
        {
            get => _X;
            set => SetProperty(ref _X, value);
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Must match the back-end entity name exactly.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MServiceEngineerReportConstants";
        }
        #endregion
    }
}
