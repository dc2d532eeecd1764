/*
 * A data contract relating a task to a master task; either id may be absent (null), while a
 * missing RelationType reads as 0.
 */
using System;
using System.Runtime.Serialization;

namespace MOT.Communication.Datatypes.Task
{
    [Serializable]
    [DataContract(Namespace = "MOT")]
    public class MTaskToRelation
    {
        [DataMember(IsRequired = false)]
        public int? TaskId { get; set; }

        [DataMember(IsRequired = false)]
        public int? MasterTaskId { get; set; }

        [DataMember(IsRequired = false)]
        public int RelationType { get; set; }
    }
}
