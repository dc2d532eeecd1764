/*
 * Contract for a service master record: key, type, description, customer grouping, unit of
 * measure, chargeable flag, nine free-form info fields and an optional task type id.
 */
using MOT.Communication.Datatypes.Task;
using System;

namespace MOT.Communication.Datatypes.Warehousing
{
    public interface IServiceMaster
    {
        bool Active { get; set; }
        string CustomerGroup { get; set; }
        string CustomerMaingroup { get; set; }
        string CustomerSubgroup { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Duration is a double, and no unit is stated here.
        /// </summary>
        double Duration { get; set; }
        int Id { get; set; }
        string Key { get; set; }
        string Type { get; set; }
        string UnitOfMeasure { get; set; }
        /// <summary>
        /// Prices are held as strings next to a separate currency field, so any arithmetic has to
        /// parse them first.
        /// </summary>
        string UnitPrice { get; set; }
        string PriceCurrency { get; set; }
        string UnitPrice2 { get; set; }
        string ServiceGroup { get; set; }
        int BoId { get; set; }
        bool Chargeable { get; set; }
        string AddInfo1 { get; set; }
        string AddInfo2 { get; set; }
        string AddInfo3 { get; set; }
        string AddInfo4 { get; set; }
        string AddInfo5 { get; set; }
        string AddInfo6 { get; set; }
        string AddInfo7 { get; set; }
        string AddInfo8 { get; set; }
        string AddInfo9 { get; set; }
        int? TaskTypeId { get; set; }
    }
}
