/*
 * Contract for task details attached to a delivery line: the task's ids and type, the customer's
 * name, address and phone, and optional plan, deadline and scheduled start and end dates.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public interface IDeliveryLineTaskInfo
    {
        int? TaskId { get; set; }
        string THID { get; set; }
        string TaskExtId1 { get; set; }
        string TaskExtId2 { get; set; }
        string TaskTypeName { get; set; }


        string CustomerName { get; set; }
        string Street { get; set; }
        string ZipCode { get; set; }
        string City { get; set; }

        DateTime? PlanDt { get; set; }
        DateTime? DeadlineDt { get; set; }
        DateTime? SchedStartDt { get; set; }
        DateTime? SchedEndDt { get; set; }
        string CommonKey { get; set; }

        string Phone { get; set; }
    }
}
