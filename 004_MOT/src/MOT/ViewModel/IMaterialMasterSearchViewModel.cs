/*
 * Material master search model. It holds a filter text, purchase and van stock options, view
 * flags, a title and a Materials collection. Selection is reported through two events: one passes
 * a list of IMaterialMaster, the other passes a single material with a quantity.
 */
namespace MOT.ViewModel
{
    using EvviRel.AppBase.Utils;
    using Storage.OM;
    using System;
    using System.Collections.Generic;

    public interface IMaterialMasterSearchViewModel
    {
        bool AllowAdding { get; set; }
        /// <summary>
        /// Settable predicate that takes an int quantity and returns a bool.
        /// </summary>
        Func<int, bool> CheckQuantity { get; set; }
        string CustomTitle { get; set; }
        FieldSearchMaterialMaster FieldSearchMaterialMaster { get; set; }
        string Filter { get; set; }
        /// <summary>
        /// Holds concrete MaterialMaster items, while both selection events pass the
        /// IMaterialMaster interface.
        /// </summary>
        ObservableRangeCollection<MaterialMaster> Materials { get; set; }
        bool OnlyPurchasableArticles { get; set; }
        bool OnlyVanStock { get; set; }

        // View flags
        bool ShowPurchaseFilter { get; set; }
        bool ShowStockFilter { get; set; }
        bool ShowVanstockIcon { get; set; }

        event MaterialMasterSelectedDelegate OnMaterialMasterSelected;
        event MaterialMasterWithQuantitySelectedHandler OnMaterialMasterWithQuantitySelected;
    }

    public delegate void MaterialMasterSelectedDelegate(List<Communication.Datatypes.Warehousing.Materials.IMaterialMaster> mm);
    public delegate void MaterialMasterWithQuantitySelectedHandler(Communication.Datatypes.Warehousing.Materials.IMaterialMaster mm, int quantity);
}
