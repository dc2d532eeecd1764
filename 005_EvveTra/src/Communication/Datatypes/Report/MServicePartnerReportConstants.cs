using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Report
{
    /// <summary>
    /// Holds the field keys and category names used in service partner report data, plus the
    /// mandatory-field names the report checks before and after the visit. The string values are
    /// wire names, so changing one breaks matching with the back office even if the constant name
    /// stays the same. The C_ constants name categories and the F_ constants name fields inside
    /// them. R_PRE_ constants name fields that must be filled before the report, and R_POST_
    /// constants name fields that must be filled after it. Several values appear under more than
    /// one prefix: "AuthorizationNr", "ServiceType", "WorkReport", "ExchangeReason", "PEXNotes" and
    /// "CustomerReference" are each both a field key and a post-mandatory name. Edit both together
    /// or the mandatory check stops matching the field. Not every key is written in the same style,
    /// for example "MATERIALDESC" is in capitals while its neighbours are mixed case, so copy the
    /// exact string rather than deriving it from the constant name.
    /// </summary>
    public class MServicePartnerReportConstants : BindableBase, IBean
    {
        /// <summary> Default </summary>
        public const string C_EMPTY = "-";

        /// <summary> ResumeType (GUARANTEE, K_GUARANTEE, NOGUARANTEE) </summary>
        public const string F_RESUME_TYPE = "ResumeType";

        /// <summary> ServiceType (I0, 10, 20) </summary>
        public const string F_SERVICE_TYPE = "ServiceType";

        /// <summary> ServiceTypeDescription (I0-FAULTDIAG, 10-REPAIR, 20-EXCHANGE) </summary>
        public const string F_SERVICE_TYPE_DESCR = "ServiceTypeDescr";

        /// <summary> WorkReport </summary>
        public const string F_WORK_REPORT = "WorkReport";

        /// <summary> EngineerNotes </summary>
        public const string F_ENGINEER_NOTE = "EngineerNotes";

        /// <summary> SiriasDefectCode </summary>
        public const string F_SIRIAS_DEFECT = "SiriasDefectCode";

        /// <summary> SiriasReclamationCode </summary>
        public const string F_SIRIAS_REPAIR = "SiriasReclamationCode";

        /// <summary> SiriasComponentCode </summary>
        public const string F_SIRIAS_COMPONENT = "SiriasComponentCode";

        /// <summary> AuthorizationNumber </summary>
        public const string F_AUTHORIZAION_NR = "AuthorizationNr";

        /// <summary> ExchangeReason </summary>
        public const string F_EXCHANGE_REASON = "ExchangeReason";

        /// <summary> PEXExchangeReason </summary>
        public const string F_PEX_NOTES = "PEXNotes";

        /// <summary> PrivacyAcceptance </summary>
        public const string F_PRIVACY_ACCEPTANCE = "PrivacyAcceptance";

        /// <summary> Reject Description </summary>
        public const string F_REJECT_DESCRIPTION = "RejectDescription";

        /// <summary> CustomerReference </summary>
        public const string F_CUSTOMER_REFERENCE = "CustomerReference";

        /// <summary> SignatureInfo </summary>
        public const string C_SIGNATUREINFO = "SignatureInfo";

        /// <summary> PrintImmediate (Ja, Nein) </summary>
        public const string F_PRINTIMMEDIATE = "PrintImmediateRequest";

        /// <summary> SendByEmail (Ja, Nein) </summary>
        public const string F_SENDBYEMAIL = "SendByEmailRequest";

        /// <summary> SPARE </summary>
        public const string C_SPARE = "SPARE";

        /// <summary> MaterialKey </summary>
        public const string F_SPARE_12NC = "MaterialKey";

        /// <summary> MaterialID </summary>
        public const string F_SPARE_ID = "MaterialId";

        /// <summary> MaterialDescription </summary>
        public const string F_SPARE_DESC = "MATERIALDESC";

        /// <summary> MaterialQuantity </summary>
        public const string F_SPARE_QTY = "MaterialQty";

        /// <summary> MaterialPrice </summary>
        public const string F_SPARE_PRICE = "MaterialPrice";

        /// <summary> MaterialPriceNet </summary>
        public const string F_SPARE_PRICE_NET = "MaterialPriceNet";

        /// <summary> MaterialPurchase </summary>
        public const string F_SPARE_PURCHASE = "MaterialPurchase"; //(FW, KULANZ, GARANTIE)

        /// <summary> COSTS </summary>
        public const string C_COSTS = "COSTS";

        /// <summary> SparepartsCost </summary>
        public const string F_TOTAL_SPARE = "SparePartsCost";

        /// <summary> SparepartsNetCost </summary>
        public const string F_TOTAL_SPARE_NET = "SparePartsNetCost";

        /// <summary> TotalLabourCost </summary>
        public const string F_TOTAL_LABOUR_COST = "TotalLabourCost";

        /// <summary> TotalLabourNetCost </summary>
        public const string F_TOTAL_LABOUR_COST_NET = "TotalLabourNetCost";

        /// <summary> TotalTravelCost </summary>
        public const string F_TOTAL_TRAVEL_COST = "TotalTravelCost";

        /// <summary> TotalTravelNetCost </summary>
        public const string F_TOTAL_TRAVEL_COST_NET = "TotalTravelNetCost";

        /// <summary> TotalCalloutCost </summary>
        public const string F_TOTAL_CALLOUT_COST = "TotalCalloutCost";

        /// <summary> TotalCalloutNetCost </summary>
        public const string F_TOTAL_CALLOUT_COST_NET = "TotalCalloutNetCost";

        /// <summary> SubtotalCost </summary>
        public const string F_SUBTOTAL_COST = "SubtotalCost";

        /// <summary> SubtotalNetCost </summary>
        public const string F_SUBTOTAL_COST_NET = "SubtotalNetCost";

        /// <summary> AdditionalCost </summary>
        public const string F_ADDITIONAL_COST = "AdditionalCost";

        /// <summary> AdditionalNetCost </summary>
        public const string F_ADDITIONAL_COST_NET = "AdditionalNetCost";

        /// <summary> AdditionalCostFlag </summary>
        public const string F_ADDITIONAL_COST_FLAG = "AdditionalCostFlag"; // 0 all, 1 Material, 2 Labour&Travel

        /// <summary> TotalPrice </summary>
        public const string F_TOTALPRICE = "TotalPrice";

        /// <summary> TotalPriceNet </summary>
        public const string F_TOTALPRICE_NET = "TotalPriceNet";

        /// <summary> PurchaseDate Pre Constant </summary>
        public const string R_PRE_PURCHASEDATE_MANDATORY = "PurchaseDate";

        /// <summary> Warranty Pre Constant </summary>
        public const string R_PRE_WARRANTY_MANDATORY = "Warranty";

        /// <summary> ContractNR Pre Constant </summary>
        public const string R_PRE_CONTRACTNR_MANDATORY = "ContractNumber";

        /// <summary> InsuranceType Pre Constant </summary>
        public const string R_PRE_INSURANCETYPE_MANDATORY = "InsuranceType";

        /// <summary> Appliance12NC Pre Constant </summary>
        public const string R_PRE_APPLIANCE_12NC_MANDATORY = "Appliance12NC";

        /// <summary> ApplianceSN Pre Constant </summary>
        public const string R_PRE_APPLIANCE_SN_MANDATORY = "ApplianceSN";

        /// <summary> AuthorizationNr Post Constant </summary>
        public const string R_POST_AUTHORIZATIONNR_MANDATORY = "AuthorizationNr";

        /// <summary> ServiceType Post Constant </summary>
        public const string R_POST_SERVICETYPE_MANDATORY = "ServiceType";

        /// <summary> TechnicalCoding Post Constant </summary>
        public const string R_POST_TECHNICALCODING_MANDATORY = "TechnicalCoding";

        /// <summary> PEXNotes Post Constant </summary>
        public const string R_POST_PEXNOTES_MANDATORY = "PEXNotes";

        /// <summary> WorkReport Post Constant </summary>
        public const string R_POST_WORKREPORT_MANDATORY = "WorkReport";

        /// <summary> ExchangeReason Post Constant </summary>
        public const string R_POST_EXCHANGEREASON_MANDATORY = "ExchangeReason";

        /// <summary> CustomerReference Post Constant </summary>
        public const string R_POST_CUSTOMER_REF_MANDATORY = "CustomerReference";

        /// <summary>
        /// Backing store for X. This is the only instance state the class has.
        /// </summary>
        private int _X;
        /// <summary>
        /// Returns the class name the serializer maps this bean to on the Java side. It must stay
        /// in step with the remote class name, or the object will not be recognised after transfer.
        /// </summary>
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MServicePartnerReportConstants";
        }
        /// <summary>
        /// The only bindable property of the class. It raises change notification under the name
        /// "X".
        /// </summary>
        public int X {
            get { return _X;
            }
            set {
          // SetProperty is given the property name as a literal string. A rename must update this
          // string too, or bindings will listen for the old name.
          SetProperty(ref _X, value, "X");
            }
        }



    }
}
