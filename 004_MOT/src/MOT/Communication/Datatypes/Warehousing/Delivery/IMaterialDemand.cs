/*
 * Contract for a material demand between a source and a destination, each given by id and name. It
 * holds its demand lines and optional task details.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public interface IMaterialDemand
    {
        int Id { get; set; }
        List<IMaterialDemandLine> DemandLines { get; set; }
        string Type { get; set; }
        string TypeCode { get; set; }
        int SourceId { get; set; }
        string SourceName { get; set; }
        int DestinationId { get; set; }
        string DestinationName { get; set; }
        string Reference { get; set; }

        IDeliveryLineTaskInfo TaskInfo { get; set; }
    }
}
