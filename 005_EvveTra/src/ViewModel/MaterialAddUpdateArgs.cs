using System;
using MOT.Storage.OM;

namespace EvveTra.ViewModel
{
    /// <summary>
    /// Used to pass information from discount to add material screen.
    /// </summary>
    public class MaterialAddUpdateArgs : EventArgs
    {
        /// <summary>
        /// The material to update.
        /// </summary>
        public MaterialMaster Material {get; set;}

        /// <summary>
        /// The new quantity.
        /// </summary>
        public int quantity {get; set;}

        /// <summary>
        /// The new discount.
        /// </summary>
        public decimal discount{get; set;}

        /// <summary>
        /// The new final price.
        /// </summary>
        public decimal finalPrice {get; set;}

        /// <summary>
        /// The new bin location id.
        /// </summary>
        public int binLocationId {get;set;}

        /// <summary>
        /// The new bin location name.
        /// </summary>
        public string binLocationName {get; set;}

        /// <summary>
        /// Since promoters do not modify binLocations of Inventories, we can only operate if the option is enable.
        /// </summary>
        public Boolean enableAvailabilitiInVanStock { get; set; }

        // <summary>
        // This is the index of the material added.
        // </summary>
        public int indexInList {get; set;}
    }
}
