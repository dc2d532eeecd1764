using MOT.Storage;
using System;
using System.Collections.Generic;

namespace MOT.ViewModel
{
    /// <summary>
    /// search filter for a material master search
    /// </summary>
    public class FieldSearchMaterialMaster
    {
        /// <summary>
        /// Catalogue class ids; the constants have no use in this class itself.
        /// </summary>
        public const Int32 TBUNMANAGEDMATERIAL_CID = 10150;
        public const Int32 TBMATERIALMASTER_CID = 10104;
        public const Int32 TBSPAREPARTMASTER_CID = 10109;
        public const Int32 TBAPPLIANCEMASTER = 10108;

        /// <summary>
        /// Matching mode for Filter; new instances default to fmtLike.
        /// </summary>
        public enum FilterMatchType
        {
            fmtEqual = 1,
            fmtLike = 2,
        }

        /// <summary>
        /// Each value is a single bit so contexts can be combined in one Int32; a new value needs
        /// the next unused bit.
        /// </summary>
        [Flags]
        public enum FilterContextValue
        {
            fcMaterialKey = 1 << 0,
            fcExternalId2 = 1 << 1,
            fcDescription = 1 << 2,
            fcAddInfo1 = 1 << 3,
            fcAddInfo2 = 1 << 4,
            fcMainGroup = 1 << 5,
            fcGroup = 1 << 6,
            fcCurrentGroup = 1 << 7,
            fcCustomerGroup = 1 << 8,
            fcAddInfo10 = 1 << 9,
            fcAddInfo3 = 1 << 10,
            fcAddInfo4 = 1 << 11,
            fcAddInfo13 = 1 << 12,
            fcAssortmentDesc = 1 << 13,
            fcAddInfo7 = 1 << 14,
            fcAddInfo6 = 1 << 15,
        };

        /// <summary>
        /// context tag which is needed to select the fields to be used by the filter
        /// </summary>
        public class FilterContext
        {
            /// <summary>
            /// These shared instances are mutable: calling AddContext or RemoveContext on one
            /// changes it for every user.
            /// </summary>
            public static readonly FilterContext All = new FilterContext().AddContext(FilterContextValue.fcDescription).AddContext(FilterContextValue.fcExternalId2).AddContext(FilterContextValue.fcMaterialKey);
            public static readonly FilterContext ExtKeyAndMatKey = new FilterContext().AddContext(FilterContextValue.fcExternalId2).AddContext(FilterContextValue.fcMaterialKey);
            public static readonly FilterContext MatKeyAndDescription = new FilterContext().AddContext(FilterContextValue.fcDescription).AddContext(FilterContextValue.fcMaterialKey);
            public static readonly FilterContext MatKey = new FilterContext().AddContext(FilterContextValue.fcMaterialKey);
            public static readonly FilterContext MatKeyAndGroups = new FilterContext()
                                                                    .AddContext(FilterContextValue.fcMaterialKey)
                                                                    .AddContext(FilterContextValue.fcDescription)
                                                                    .AddContext(FilterContextValue.fcGroup)
                                                                    .AddContext(FilterContextValue.fcMainGroup)
                                                                    .AddContext(FilterContextValue.fcCurrentGroup)
                                                                    .AddContext(FilterContextValue.fcCustomerGroup);

            public Int32 value { get; private set; }

            public FilterContext()
            {
            }

            public FilterContext AddContext(FilterContextValue fc)
            {
                // Adding an already set flag leaves the value unchanged.
                value |= (Int32)fc;
                return this;
            }

            public FilterContext RemoveContext(FilterContextValue fc)
            {
                value &= ~(Int32)fc;
                return this;
            }

            /// <summary>
            /// True only when every bit of fc is set, so a combined argument needs all of its flags
            /// present.
            /// </summary>
            public Boolean ApplyToContext(FilterContextValue fc)
            {
                return ((value & (Int32)fc) == (Int32)fc);
            }
        }

        /// <summary>
        /// search field; if null or empty, then all entries are loaded
        /// </summary>
        public String Filter { get; set; }

        /// <summary>
        /// contains the tag for the found field list; e.g. to fild fields to load with LoadFieldMaterialMaster
        /// </summary>
        public FilterContext FilerContext { get; set; }

        /// <summary>
        /// Chooses between equal and like matching of Filter.
        /// </summary>
        public FilterMatchType FilterMatchingType { get; set; }

        /// <summary>
        /// sql-ordering; if null -> ordering ist determinated via managed
        /// </summary>
        public String Ordering { get; set; }

        /// <summary>
        /// sql-ordering (for usage in procedures); if null -> ordering ist determinated via managed
        /// </summary>
        public String OracleOrdering { get; set; }

        /// <summary>
        /// material managing -> 
        ///     true  -> managed materials only
        ///     false -> unmanaged materials only
        ///     null  -> all materials
        /// </summary>
        public Boolean? Managed { get; set; }

        /// <summary>
        /// only materials on stock
        /// </summary>
        public Boolean? Stockonly { get; set; }

        /// <summary>
        /// true  -> purchasable materials only
        /// false -> not purchasable materials only
        /// null  -> all materials
        /// </summary>
        public Boolean? Purchasable { get; set; }

        /// <summary>
        /// true  -> consumable materials only
        /// false -> not consumable materials only
        /// null  -> all materials
        /// </summary>
        public Boolean? Consumable { get; set; }

        /// <summary>
        /// type of material to be loaded
        /// </summary>
        public String Type { get; set; }

        /// <summary>
        /// Material types to leave out of the result.
        /// </summary>
        public String[] ExcludeTypes { get; set; }

        /// <summary>
        /// only load materials with main group
        /// </summary>
        public String MainGroup { get; set; }

        /// <summary>
        /// only load materials with group
        /// </summary>
        public String Group { get; set; }

        /// <summary>
        /// only load materials with sub group
        /// </summary>
        public String SubGroup { get; set; }

        /// <summary>
        /// only load materials of activeState
        /// </summary>
        public Boolean? Active { get; set; }

        /// <summary>
        /// Optional id narrowing the search; null means no restriction on it.
        /// </summary>
        public Int32? BoId { get; set; }

        /// <summary>
        /// should only vanstock availiable appliances be loaded
        /// </summary>
        public Boolean? OnlyVanStock { get; set; }

        /// <summary>
        /// additional info 2
        /// </summary>
        public String AddInfo2 { get; set; }

        /// <summary>
        /// additional info 3
        /// </summary>
        public String AddInfo3 { get; set; }

        /// <summary>
        /// additional info 4
        /// </summary>
        public String AddInfo4 { get; set; }

        /// <summary>
        /// additional info 5
        /// </summary>
        public String AddInfo5 { get; set; }

        /// <summary>
        /// also search in material EANCode
        /// </summary>
        public Boolean? EanCode { get; set; }

        /// <summary>
        /// additional info 7
        /// </summary>
        public String AddInfo7 { get; set; }

        /// <summary>
        /// additional info 9
        /// </summary>
        public String AddInfo9 { get; set; }

        /// <summary>
        /// additional info 10
        /// </summary>
        public String AddInfo10 { get; set; }

        public String AddInfo13 { get; set; }

        /// <summary>
        /// list of material ids we should only search for
        /// </summary>
        public String AllowedIds { get; set; }

        /// <summary>
        /// list of material ids we should not search for
        /// </summary>
        public String ForbiddenIds { get; set; }

        /// <summary>
        /// included this sql condition in exec sql
        /// </summary>
        public String AdditionalWhere { get; set; }

        /// <summary>
        /// use allowed ids list
        /// </summary>
        public bool OnlyAllowed { get; set; }

        /// <summary>
        /// use allowed materialkeys list
        /// </summary>
        public bool OnlyAllowedMaterialKeys { get; set; }

        /// <summary>
        /// Material Keys to be accepted during the Material Search
        /// this list is the way how online planning works for now
        /// </summary>
        public string[] AllowedMaterialKeys { get; set; }

        /// <summary>
        /// Optional list of type ids for scrapping; null means not used.
        /// </summary>
        public Int32[] ScappingAllowedType { get; set; }

        /// <summary>
        /// exclude materials with a specific catId
        /// </summary>
        public Int32[] ExcludedCID { get; set; }

        /// <summary>
        /// should only assortment materials be loaded
        /// </summary>
        public String Assortment { get; set; }

        /// <summary>
        /// exclude materials which are already on stock (returned from customer)
        /// </summary>
        public bool ExcludeReturnedFromAvailableOnVanStock { get; set; }

        /// <summary>
        /// storage location to search in
        /// </summary>
        public Int32? StorageLocationId { get; set; }

        /// <summary>
        /// List of child material classes which should be accepted in the search
        /// </summary>
        public List<int> AllowedChildCID { get; set; } = new List<int>();

        public FieldSearchMaterialMaster()
        {
            // New filters share the static All context, so it must be replaced rather than changed
            // per search.
            FilerContext = FilterContext.All;
            FilterMatchingType = FilterMatchType.fmtLike;
        }

        public static String GetLowerField(String sqlField)
        {
            // Wraps a column in SQL that swaps each umlaut for '_' and lowercases it, e.g.
            // GetLowerField("m.desc") gives lower(replace(...m.desc, 'ü', '_')...) ; a '_' in LIKE
            // matches any one character.
            return "lower(replace(replace(replace(replace(replace(replace(" + sqlField +
                ", 'ü', '_'), 'ö', '_'), 'ä', '_'), 'Ä', '_'), 'Ö', '_'), 'Ü', '_')) ";
        }
    }
}
