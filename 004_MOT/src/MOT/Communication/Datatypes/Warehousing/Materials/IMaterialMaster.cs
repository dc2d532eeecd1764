/*
 * Describes a material master record as a flat set of properties that IInventory and IStock point
 * to through their MaterialMaster members. ExtendedMaterialKey is the only read-only member. Every
 * other member has a setter, so an implementer must accept assignment of all of them.
 */
using System;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    public interface IMaterialMaster
    {
        bool VanstockAvailable { get; set; }
        /// <summary>
        /// Read-only, unlike MaterialKey, so callers can't assign it and its value must come from
        /// the implementer.
        /// </summary>
        string ExtendedMaterialKey { get; }

        bool ActivateWhenNoStock { get; set; }
        int ChildCid { get; set; }
        bool Active { get; set; }
        string AddInfo1 { get; set; }
        string AddInfo2 { get; set; }
        string AddInfo3 { get; set; }
        string AddInfo4 { get; set; }
        string AddInfo5 { get; set; }
        string AddInfo6 { get; set; }
        string AddInfo7 { get; set; }
        /// <summary>
        /// The AddInfo series has no members 8, 11 or 12; only the numbers declared here exist.
        /// </summary>
        string AddInfo9 { get; set; }
        string AddInfo10 { get; set; }
        string AddInfo13 { get; set; }
        string AdditionalDescription { get; set; }
        bool BackflowTracing { get; set; }
        bool BatchNrManaged { get; set; }
        int BoId { get; set; }
        /// <summary>
        /// Nullable here and in LocalWhAvailable, so callers must handle three states: true, false
        /// or no value.
        /// </summary>
        bool? CentralWhAvailable { get; set; }
        bool Consumable { get; set; }
        bool CreditCustomerNotice { get; set; }
        bool CustomerInventoryRelevant { get; set; }
        bool CustomerSellingAllowed { get; set; }
        string Description { get; set; }
        bool ErrorDesc { get; set; }
        bool Expired { get; set; }
        string ExternalId2 { get; set; }
        bool FinancialTrack { get; set; }
        string FwNumber { get; set; }
        string Group { get; set; }
        int Id { get; set; }
        bool? LocalWhAvailable { get; set; }
        int LogisticsProvider { get; set; }
        /// <summary>
        /// Typed int rather than bool, as is ScrappingAllowed, so values other than 0 and 1 can be
        /// stored.
        /// </summary>
        int MacAddressRequired { get; set; }
        string MainGroup { get; set; }
        bool Managed { get; set; }
        string MaterialKey { get; set; }
        string PriceCurrency { get; set; }
        bool Purchaseable { get; set; }
        int? ReplacementMatID { get; set; }
        int ScrappingAllowed { get; set; }
        bool SerialNumberManaged { get; set; }
        bool SplitValueManaged { get; set; }
        bool StockOnly { get; set; }
        string SubGroup { get; set; }
        bool Substituted { get; set; }
        bool TagNumberManaged { get; set; }
        string Type { get; set; }
        string UnitOfMeasure { get; set; }
        int UnitOfMeasureId { get; set; }
        /// <summary>
        /// Nullable decimal; Unitprice2 is a separate string member, and this interface ties no
        /// relation between the two.
        /// </summary>
        decimal? Unitprice { get; set; }
        string Unitprice2 { get; set; }
        bool WarrantyTracking { get; set; }
        bool Unspecific { get; set; }
        string CurrentGroup { get; set; }
    }
}
