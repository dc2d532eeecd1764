namespace EvveTra.Communication.Datatypes.OfferP2C
{
    using EvviRel.AppBase.Model;
    using EvviRel.AppBase.Xml;


    public class MWCP2CConstants : BindableBase, IBean
    {
        /// <summary> 
        /// OfferStatus none
        /// </summary>
        public const int OFFER_STATUS_NONE = -1;

        /// <summary> Offer Status 
        /// </summary>
        public const int OFFER_STATUS_NEW = 0;

        /// <summary> OfferStatus CustomerWait
        /// </summary>
        public const int OFFER_STATUS_CUSTOMER_WAIT = 10;

        /// <summary> OfferStatus ReadyToSend
        /// </summary>
        public const int OFFER_STATUS_READY_TO_SEND = 15;

        /// <summary> OfferStatus OfferSent
        /// </summary>
        public const int OFFER_STATUS_OFFER_SENT = 16;

        /// <summary> OfferStatus RepairAccepted
        /// </summary>
        public const int OFFER_STATUS_REPAIR_ACCEPTED = 20;

        /// <summary> OfferStatus RepairDone
        /// </summary>
        public const int OFFER_STATUS_REPAIR_DONE = 21;

        /// <summary> OfferStatus ExchangeAccepted 
        /// </summary>
        public const int OFFER_STATUS_EXCHANGE_ACCEPTED = 30;

        /// <summary> OfferStatus ExchangePlanning
        /// </summary>
        public const int OFFER_STATUS_EXCHANGE_PLANNING = 31;

        /// <summary> OfferStatus ExchangeToPartner 
        /// </summary>
        public const int OFFER_STATUS_EXCHANGE_PARTNER = 32;

        /// <summary> OfferStatus ExchangeDone
        /// </summary>
        public const int OFFER_STATUS_EXCHANGE_DONE = 33;

        /// <summary> OfferStatus RejectOffer 
        /// </summary>
        public const int OFFER_STATUS_REJECT_OFFER = 40;

        /// <summary>  OfferStatus Invalid 
        /// </summary>
        public const int OFFER_STATUS_INVALID = 50;

        /// <summary> OfferOwnership 10 = Owner
        /// </summary>
        public const string OFFER_OWNERSHIP_OWNER = "10";

        /// <summary> OfferOwnership 20 = Invoice
        /// </summary>
        public const string OFFER_OWNERSHIP_INVOICE = "20";

        /// <summary> OfferOwnership 30= Customer
        /// </summary>
        public const string OFFER_OWNERSHIP_CUSTOMER = "30";

        /// <summary> OfferOwnership 40 = Care Taker
        /// </summary>
        public const string OFFER_OWNERSHIP_CARETAKER = "40";

        /// <summary> OfferOwnership 1050 = Deviated Billing
        /// </summary>
        public const string OFFER_OWNERSHIP_DEVIATED = "1050";

        /// <summary> OFFER_P2C 
        /// </summary>
        public const string C_OFFER_P2C = "OFFER_P2C";       

        /// <summary> OFFER_TAX 
        /// </summary>
        public const string F_OFFER_TAX = "TAX_RATE";

        /// <summary> OFFER LANGUAGE
        /// </summary>
        public const string F_OFFER_LANGUAGE = "REPORT_LANGUAGE";

        /// <summary> Electric Voltage Selection
        /// </summary>
        public const string F_ELECTRIC_VOLTAGE_SELECTION = "ELECTRIC_VOLTAGE";

        /// <summary> Electric Connection Selection
        /// </summary>
        public const string F_ELECTRIC_CONNECTION_SELECTION = "ELECTRIC_CONNECTION";

        /// <summary> Electric Norm Selection
        /// </summary>
        public const string F_ELECTRIC_NORM_SELECTION = "ELECTRIC_NORM";

        /// <summary> Electric Doorstop Selection
        /// </summary>
        public const string F_ELECTRIC_DOORSTOP_SELECTION = "ELECTRIC_DOORSTOP";

        /// <summary> Appliance Color
        /// </summary>
        public const string F_APPLIANCE_COLOR = "APPLIANCE_COLOR";

        /// <summary> ImagePlates Selection
        /// </summary>
        public const string F_IMAGEPLATES_SELECTION = "IMAGEPLATES";

        /// <summary> DeviatedbillingCheck Selection
        /// </summary>
        public const string F_DEVIATEDBILLING_CHECK = "DEVIATEDBILLING_CHECK";

        /// <summary> FacilityManName
        /// </summary>
        public const string F_FACILITYMAN_NAME = "FACILITYMAN_NAME";

        /// <summary> FacilityManPhone
        /// </summary>
        public const string F_FACILITYMAN_PHONE = "FACILITYMAN_PHONE";

        /// <summary> FacilityManAddress
        /// </summary>
        public const string F_FACILITYMAN_ADDRESS = "FACILITYMAN_ADDRESS";

        /// <summary> Appliance Out-Of-Order 
        /// </summary>
        public const string F_APPLIANCE_OUTOFORDER = "APPLIANCE_OUTOFORDER";

        /// <summary> OrderingParty 
        /// </summary>
        public const string F_ORDERING_PARTY = "ORDERINGPARTY";

        /// <summary> OfferRemark
        /// </summary>
        public const string F_OFFER_REMARK = "OFFER_REMARK";

        /// <summary> Offer Ownership (Code der Auswahl)
        /// </summary>
        public const string F_OFFEROWNERSHIP = "OFFER_OWNERSHIP";

        /// <summary> Appliance PurchaseDate 
        /// </summary>
        public const string F_APPLIANCE_PURCHASEDATE = "APPLIANCE_PURCHASEDATE";

        /// <summary> Category Care Address 
        /// </summary>
        public const string C_CNT_CAREADDR = "CARE_ADDR";

        /// <summary> Category Billing Address 
        /// </summary>
        public const string C_CNT_BILLADDR = "BILL_ADDR";

        /// <summary> Category Owner Address 
        /// </summary>
        public const string C_CNT_OWNERADDR = "OWNER_ADDR";

        /// <summary> Category Customer Address 
        /// </summary>
        public const string C_CNT_CUSTADDR = "CUST_ADDR";

        /// <summary> Category Deviated Billing Address 
        /// </summary>
        public const string C_CNT_DEVIAADDR = "DEVIA_ADDR";


        /// <summary> Firstname (SAP)
        /// </summary>
        public const string F_SAR_CNT_FIRSTNAME = "FIRST_NAME";

        /// <summary> Lastname (SAP)
        /// </summary>
        public const string F_SAR_CNT_LASTNAME = "LAST_NAME";

        /// <summary> Street (SAP)
        /// </summary> 
        public const string F_SAR_CNT_STREET = "STREET";

        /// <summary> Housenr (SAP)
        /// </summary>
        public const string F_SAR_CNT_HOUSENR = "HOUSENR";

        /// <summary> Zip (SAP)
        /// </summary>
        public const string F_SAR_CNT_ZIP = "ZIP";

        /// <summary> City (SAP)
        /// </summary>
        public const string F_SAR_CNT_CITY = "CITY";

        /// <summary> Phone (SAP)
        /// </summary>
        public const string F_SAR_CNT_PHONE = "PHONE";

        /// <summary> Phone2 (SAP)
        /// </summary>
        public const string F_SAR_CNT_PHONE2 = "PHONE2";

        /// <summary> Phone3 (SAP)
        /// </summary>
        public const string F_SAR_CNT_PHONE3 = "PHONE3";

        /// <summary> EMail (SAP)
        /// </summary>
        public const string F_SAR_CNT_EMAIL = "EMAIL";

        /// <summary> ContactNr (SAP)
        /// </summary>
        public const string F_SAR_CNT_CONTACTNR = "CONTACTNR";

        /// <summary> InsertChange (boolean speichert nur wenn Eingetragen)
        /// </summary>
        public const string F_SAR_CNT_INSERT_CHANGE = "INSERT_CHANGE";


        //Sar-Field Names and Cost  Reperatur

        /// <summary> OFFER_REPAIR
        /// </summary>
        public const string C_OFFER_REPAIR = "REPAIR_CAT";

        /// <summary> RepairEnabled
        /// </summary>
        public const string F_REPAIR_ENABLED = "REPAIR_ENABLED";

        /// <summary> FlatRateTravelTime
        /// </summary>
        public const string F_FLATRATE_TRAVELTIME = "FLATRATE_TRAVELTIME";

        /// <summary> TripTimeFr
        /// </summary>
        public const string F_VALUE_TRIPTIME_FR = "VALUE_TRIPTIME_FR";

        /// <summary> TripCode
        /// </summary>
        public const string F_TRIP_EXPENSE_CODE = "TRIP_EXPENSE_CODE";

        /// <summary> TripDescription
        /// </summary>
        public const string F_TRIP_DESCRIPTION = "TRIP_DESCRIPTION";

        /// <summary> TripQuantity
        /// </summary>
        public const string F_TRIP_QUANTITY = "TRIP_QUANTITY";

        /// <summary> TripPriceNet
        /// </summary>
        public const string F_TRIP_PRICENET = "TRIP_PRICENET";

        /// <summary> FlatRateWorkTime
        /// </summary>
        public const string F_FLATRATE_WORKTIME = "FLATRATE_WORKTIME";

        /// <summary> WorkTimeFr
        /// </summary>
        public const string F_VALUE_WORKTIME_FR = "VALUE_WORKTIME_FR";


        /// <summary> WorkTime
        /// </summary>
        public const string F_WORKTIME = "WORK_TIME";

        /// <summary> WorkDescription
        /// </summary>
        public const string F_WORK_DESCRIPTION = "WORK_DESCRIPTION";

        /// <summary> WorkPriceNet
        /// </summary>
        public const string F_WORK_PRICENET = "WORK_PRICENET";

        /// <summary> SpecialCostCost
        /// </summary>
        public const string F_SPECIALCOST_COST = "SPECIALCOST_COST";

        /// <summary> SpecialCostDesc
        /// </summary>
        public const string F_SPECIALCOST_DESC = "SPECIALCOST_DESC";

        /// <summary> SpecialCostPriceNet
        /// </summary>
        public const string F_SPECIALCOST_PRICENET = "SPECIALCOST_PRICENET";

        /// <summary> SurchargeCode
        /// </summary>
        public const string F_SURCHARGE_CODE = "SURCHARGE_CODE";

        /// <summary> Surcharge_code_FR 
        /// </summary>
        public const string F_SURCHARGE_CODE_FR = "SURCHARGE_CODE_FR";

        /// <summary> SurchargeDescription
        /// </summary>
        public const string F_SURCHARCE_DESCRIPTION = "SURCHARCE_DESCRIPTION";

        /// <summary> SurchargePriceNet
        /// </summary>
        public const string F_SURCHARGE_PRICENET = "SURCHARGE_PRICENET";

        /// <summary> Measement CODE in Text 
        /// </summary>
        public const string F_MEASUREMENT_CODE = "MEASUREMENT_CODE";

        /// <summary> Measement CODE in French 
        /// </summary>
        public const string F_MEASUREMENT_CODE_FR = "MEASUREMENT_CODE_FR";

        /// <summary> Measurement Text 
        /// </summary>
        public const string F_MEASUREMENT_DESCR = "MEASUREMENT_DESCR";

        /// <summary> MesaurementPriceNet
        /// </summary>
        public const string F_MEASUREMENT_PRICENET = "MEASUREMENT_PRICENET";

        /// <summary> TotalRepairCost
        /// </summary>
        public const string F_TOTAL_REPAIR_COST ="TOTAL_REPAIR_COST";

        /// <summary> TotalRepairVAT
        /// </summary>
        public const string F_TOTAL_REPAIR_VAT ="TOTAL_REPAIR_VAT";

        /// <summary> TotalCostwithVAT
        /// </summary>
        public const string F_TOTAL_REPAIR_COST_WITH_VAT = "TOTAL_REPAIR_COST_WITH_VAT";

        /// <summary> TotalRepairCoswithVAT5CENT
        /// </summary>
        public const string F_TOTAL_REPAIRCOSTWITHVAT5C = "TOTAL_REPAIRCOSTWITHVAT5C";

        /// <summary> More Costs
        /// </summary>
        public const string C_REPAIR_MORECOSTS = "REPAIR_MORECOSTS_CAT";

        /// <summary> MoreCostCode
        /// </summary>
        public const string F_MORECOST_CODE = "MORECOST_CODE";

        /// <summary> More Cost Quantity
        /// </summary>
        public const string F_MORECOST_QUANTITY = "MORECOST_QUANTITY";

        /// <summary> MoreCostDescription
        /// </summary>
        public const string F_MORECOST_DESC = "MORECOST_DESC";

        /// <summary> MoreCostPriceNet
        /// </summary>
        public const string F_MORECOST_PRICENET = "MORECOST_PRICENET";

        /// <summary> Sparepart Category  
        /// </summary>
        public const string C_OFFER_SPARE_REPAIR = "OFFER_SPARE_REPAIR_CAT";

        /// <summary> Material Key
        /// </summary>
        public const string F_MATERIAL_KEY = "MATERIAL_KEY";

        /// <summary> SparePrice 
        /// </summary>
        public const string F_SPARE_PRICE = "SPARE_PRICE";

        /// <summary> DiscountPercent 
        /// </summary>
        public const string F_DISCOUNT_PERC = "DISCOUNT_PERC";

        /// <summary> Sparepart Quantity
        /// </summary>
        public const string F_QUANTITY = "QUANTITY";

        /// <summary> SparePriceNet
        /// </summary>
        public const string F_SPARE_PRICE_NET = "SPARE_PRICE_NET";

        /// <summary> Discount
        /// </summary>
        public const string F_DISCOUNT = "DISCOUNT";

        /// <summary> Material Price Net with Discount 
        /// </summary>
        public const string F_SPARE_PRICE_WITHDISCOUNT_NET = "SPARE_PRICE_WITHDISCOUNT_NET";

        /// <summary> SparePartSingeItem Net 
        /// </summary>
        public const string F_SPARE_TOT_SINGLE_NET = "SPARE_TOT_SINGLE_NET";


        //Exchange 
        /// <summary> Exchange Definitions 
        /// </summary>
        public const string C_EXCHANGE = "EXCHANGE_CAT";

        /// <summary> Exchange Proposal True/False 
        /// </summary>
        public const string F_EXCHANGE_PROPOS_ENABLE = "EXCHANGE_PROPOS_ENABLE";

        /// <summary> Exchange Total Net With Accessory 
        /// </summary>
        public const string F_EXCHANGE_TOTALNETWITHACCESSORY = "EXCHANGE_TOTALNETWITHACCESSORY";

        ///<summary> ExchangeCosttotal 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOST = "TOTAL_EXCHANGE_COST";

        /// <summary>Mwst 
        /// </summary>
        public const string F_EXCHANGE_TOTALVAT = "EXCHANGE_TOTALVAT";

        ///<summary> ExchangeCosttotalWithVAT 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOSTWITHVAT = "EXCHANGE_TOTALCOSTWITHVAT";

        ///<summary> ExchangeCosttotalWithVAT5CENT 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOSTWITHVAT5CENT = "EXCHANGE_TOTALCOSTWITHVAT5CENT";

        ///<summary> ExchangeCosttotalWithVATINSTDELIV 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOSTWITHVATSEPRICE = "EXCHANGE_TOTALCOSTWITHVATSEPRICE";

        ///<summary> ExchangeCosttotalWithVATINSTDELIDESCR 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOSTWITHVATSEDESC = "EXCHANGE_TOTALCOSTWITHVATSEDESC";

        ///<summary> ExchangeCosttotalWithoutINSTDELIV 
        /// </summary>
        public const string F_EXCHANGE_TOTALCOSTWITHOUT_INST = "EXCHANGE_TOTALCOSTWITHOUT_INST";

        ///<summary> ExchangeSpecialCases 
        /// </summary>
        public const string F_EXCHANGE_SPECIALCASES = "EXCHANGE_SPECIALCASES";

        ///<summary> TwoMenTOT 
        /// </summary>
        public const string F_TWOMEN_TOT = "TWOMEN_TOT";

        ///<summary> INSTDELIVTOT 
        /// </summary>
        public const string F_INSTDELIV_TOT = "INSTDELIV_TOT";

        /// <summary> Exchange Remark 
        /// </summary>
        public const string F_EXCHANGE_REMARK = "EXCHANGE_REMARK";

        /// <summary> TOTAPPLIANCENOINSTALL 
        /// </summary>
        public const string F_TOT_APPLIANCE_NO_INSTALL = "TOT_APPLIANCE_NO_INSTALL";

        ///<summary> UsedSpecialCodes 
        /// </summary>
        public const string C_EXCHANGE_USEDSPECIAL = "EXCHANGE_USEDSPECIAL_CAT";

        /// <summary> USEDSPECIALCODE 
        /// </summary>
        public const string F_USEDSPECIAL_CODE = "USEDSPECIAL_CODE";

        ///<summary> UsedExpenses 
        /// </summary>
        public const string C_EXCHANGE_USEDSERVICE = "EXCHANGE_USEDSERVICE_CAT";

        /// <summary> USEDSERVICE_QUANTITY 
        /// </summary>
        public const string F_USEDSERVICE_QUANTITY = "USEDSERVICE_QUANTITY";

        /// <summary> USEDSERVICE_CODE 
        /// </summary>
        public const string F_USEDSERVICE_CODE = "USEDSERVICE_CODE";

        /// <summary> USEDSERVICE_PRICE 
        /// </summary>
        public const string F_USEDSERVICE_PRICE = "USEDSERVICE_PRICE";

        ///<summary> UsedAdditionalCost
        /// </summary>
        public const string C_EXCHANGE_ADDITIONALCOST = "EXCHANGE_ADDITIONALCOST_CAT";

        /// <summary> USEDADDITCOST_QUANTITY
        /// </summary>
        public const string F_USEDADDITCOST_QUANTITY = "USEDADDITIONALCOST_QUANTITY";

        /// <summary> USEDADDITCOST_DECRIPTION
        /// </summary>
        public const string F_USEDADDITCOST_DESCRIPTION = "USEDADDITIONALCOST_DESCRIPTION";

        /// <summary> USEDADDITCOST_PRICE 
        /// </summary>
        public const string F_USEDADDITCOST_PRICE = "USEDADDITIONALCOST_PRICE";

        ///<summary> Install Delivery 
        /// </summary>
        public const string C_EXCHANGE_INSTDELIV = "EXCHANGE_INSTDELIV_CAT";

        ///<summary> INSTDELIV_QUANTITY 
        /// </summary>
        public const string F_INSTDELIV_QUANTITY = "INSTDELIV_QUANTITY";

        /// <summary> INSTDELIV_CODE 
        /// </summary>
        public const string F_INSTDELIV_CODE = "INSTDELIV_CODE";

        /// <summary> INSTDELIV_PRICE 
        /// </summary>
        public const string F_INSTDELIV_PRICE = "INSTDELIV_PRICE";

        /// <summary> INSTDELIV_TOT_COST_FINAL 
        /// </summary>
        public const string F_TOT_INSTDELIV_COST_FINAL = "TOT_INSTDELIV_COST_FINAL";

        ///<summary> ExchangeAppliance 
        /// </summary>
        public const string C_EXCHANGE_APPLIANCE = "EXCHANGE_APPLIANCE_CAT";

        /// <summary> EXAppliance Key 
        /// </summary>
        public const string F_EX_APPLIANCE_KEY = "APPLIANCE_KEY";

        /// <summary> EXAppliance Color 
        /// </summary>
        public const string F_EX_APPLIANCE_COLOR = "APPLIANCE_COLOR";

        /// <summary> EXAppliance Norm 
        /// </summary>
        public const string F_EX_APPLIANCE_NORM = "APPLIANCE_NORM";

        /// <summary> EXAppliance Dimension 
        /// </summary>
        public const string F_EX_APPLIANCE_DIMENSION = "APPLIANCE_DIMENSION";
            
        /// <summary> APPLIANCE_PRICE 
        /// </summary>
        public const string F_APPLIANCE_PRICE = "APPLIANCE_PRICE";

        /// <summary> APPLIANCE_QUANITY
        /// </summary>
        public const string F_APPLIANCE_QUANTITY = "APPLIANCE_QUANTITY";

        /// <summary> APPLIANCE_BASIC_DISCOUNT 
        /// </summary>
        public const string F_APPLIANCE_BASIC_DISCOUNT = "APPLIANCE_BASIC_DISCOUNT";

        /// <summary> APPLIANCE_PRICE_AFTER_BASIC 
        /// </summary>
        public const string F_APPLIANCE_PRICE_AFTER_BASIC = "APPLIANCE_PRICE_AFTER_BASIC";

        /// <summary> APPLIANCE_ACTION_DISCOUNT 
        /// </summary>
        public const string F_APPLIANCE_ACTION_DISCOUNT = "APPLIANCE_ACTION_DISCOUNT";

        /// <summary> APPLIANCE_PRICE_AFTER_ACTION 
        /// </summary>
        public const string F_APPLIANCE_PRICE_AFTER_ACTION = "APPLIANCE_PRICE_AFTER_ACTION";

        /// <summary> APPLIANCE_ADDICTIONAL_DISCOUNT 
        /// </summary>
        public const string F_APPLIANCE_ADDICTIONAL_DISCOUNT = "APPLIANCE_ADDICTIONAL_DISCOUNT";

        /// <summary> APPLIANCE_PRICE_AFTER_ADDITIONAL 
        /// </summary>
        public const string F_APPLIANCE_PRICE_AFTER_ADDITIONAL = "APPLIANCE_PRICE_AFTER_ADDITIONAL";

        /// <summary> APPLIANCE_LOYALTY_DISCOUNT 
        /// </summary>
        public const string F_APPLIANCE_LOYALTY_DISCOUNT = "APPLIANCE_LOYALTY_DISCOUNT";

        /// <summary> APPLIANCE_PRICE_AFTER_LOYALTY 
        /// </summary>
        public const string F_APPLIANCE_PRICE_AFTER_LOYALTY = "APPLIANCE_PRICE_AFTER_LOYALTY";

        /// <summary> APPLIANCE_REPURCHASE_DISCOUNT 
        /// </summary>
        public const string F_APPLIANCE_REPURCHASE_DISCOUNT = "APPLIANCE_REPURCHASE_DISCOUNT";

        /// <summary> APPLIANCE_PRICE_AFTER_REPURCHASE 
        /// </summary>
        public const string F_APPLIANCE_PRICE_AFTER_REPURCHASE = "APPLIANCE_PRICE_AFTER_REPURCHASE";
     
       /// <summary> APPLIANCE_NET_PRICE
        /// </summary>
        public const string F_APPLIANCE_NET_PRICE = "APPLIANCE_NET_PRICE";
       
        /// <summary> APPLIANCE_GROSS_PRICE 
        /// </summary>
        public const string F_APPLIANCE_GROSS_PRICE = "APPLIANCE_GROSS_PRICE";

        /// <summary> APPLIANCE_DESCR 
        /// </summary>
        public const string F_APPLIANCE_DESCR = "APPLIANCE_DESCR";

        /// <summary> APPLIANCE_MODEL 
        /// </summary>
        public const string F_APPLIANCE_MODEL = "APPLIANCE_MODEL";

        /// <summary> APPLIANCE_RECYCLING 
        /// </summary>
        public const string F_APPLIANCE_RECYCLING = "APPLIANCE_RECYCLING";

        /// <summary>
        /// Java class name the serializer uses for this bean. It must stay equal to the remote
        /// class.
        /// </summary>
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.OfferP2C.MWCP2CConstants";
        }



    }
}
