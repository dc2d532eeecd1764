/*
 * Contract for a replenishment rule for one material: minimum and maximum stock levels, a default
 * bin location, and the optional quantity and date of the last order.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;

namespace MOT.Communication.Datatypes.Warehousing
{
    public interface IReplenishmentEntry
    {
        bool Active { get; set; }
        DateTime? LastOrderDate { get; set; }
        int? LastOrderQuantity { get; set; }
        IMaterialMaster MMaterialMaster { get; set; }
        int MaterialMasterId { get; set; }
        int MaxStock { get; set; }
        int MinStock { get; set; }
        bool MotCreated { get; set; }
        string DefaultBinLocName { get; set; }
    }
}
