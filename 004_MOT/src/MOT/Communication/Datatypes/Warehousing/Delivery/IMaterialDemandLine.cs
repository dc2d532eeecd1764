/*
 * Contract for one line of a material demand: a material master by id and as an object, ordered
 * and delivered quantities as whole numbers, an optional expected date and a blocking flag.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public interface IMaterialDemandLine
    {
        int Id { get; set; }
        int MaterialMasterId { get; set; }
        int Quantity { get; set; }
        int DeliveredQuantity { get; set; }
        string SerialNumber { get; set; }
        string FixedPlaceLayout { get; set; }
        string Remarks { get; set; }
        IMaterialMaster MaterialMaster { get; set; }
        DateTime? Expected { get; set; }
        bool DeliveryBlocked { get; set; }
    }
}
