/*
 * Task row for list display: id, THID, priority, status, type name, address and execution
 * location, plus plan, deadline and SLA dates.
 */
namespace MOT.Sql.task
{
    using System;

    public interface ITaskListItem
    {
        string City { get; set; }
        string ExecLocDescr { get; set; }
        string ExecLocName { get; set; }
        string ExternalId { get; set; }
        string ExternalId1 { get; set; }
        string HouseNr { get; set; }
        string InternalId { get; set; }
        string Street { get; set; }
        /// <summary>
        /// All task dates here are nullable, so list code must handle missing plan, deadline and
        /// SLA values.
        /// </summary>
        DateTime? TaskDeadlineDt { get; set; }
        int TaskId { get; set; }
        string THID { get; set; }
        DateTime? TaskPlanDt { get; set; }
        int TaskPrio { get; set; }
        DateTime? TaskSlaEnd { get; set; }
        DateTime? TaskSlaStart { get; set; }
        int TaskStatsus { get; set; }
        string TaskTypeName { get; set; }
        string ZipCode { get; set; }
    }
}
