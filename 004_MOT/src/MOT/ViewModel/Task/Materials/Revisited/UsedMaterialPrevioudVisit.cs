/*
 * Bindable holder for one material used on an earlier visit of a task: ids, key, quantity,
 * description and optional tracking, reason and category values.
 */
using EvviRel.AppBase.Model;

namespace MOT.ViewModel.Task.Materials.Revisited
{
    public class UsedMaterialPrevioudVisit : BindableBase
    {
        public int Id { get; set; }
        public int MaterialId { get; set; }
        public string MaterialKey { get; set; }
        public int Quantity { get; set; }
        public string Description { get; set; }
        public int TaskId { get; set; }

        public string SerialNumber { get; set; }
        public string BatchNumber { get; set; }
        /// <summary>
        /// SplitValue and ReasonCode stay null when unset, and these auto-properties raise no
        /// change notifications themselves.
        /// </summary>
        public int? SplitValue { get; set; }
        public bool ReadOnly { get; set; }
        public int? ReasonCode { get; set; }
        public string Ownership { get; set; }

        public string Cat1 { get; set; }
        public string Cat2 { get; set; }
        public string Cat3 { get; set; }
    }
}
