/*
 * Row types for two auto-increment tables: one pairs a child status with a father status, ordered
 * by Sequence, and the other maps a father's from-status to a to-status with an event class name.
 * Both tag each row with an integer action type.
 */
using System;
using EvviRel.AppBase.Db;  

namespace MOT.Storage
{
    [TableNameAttribute (TableName)]
    [AutoIncrementalId (true)]
    public class TBTaskStatusPropagation
    {
        public const string TableName = "TBTaskStatusPropagation";
        public int Id { get; set; }

        // Action Type (Downward or Upward)
        public int ActionType { get; set; }
        public int ChildStatus { get; set; }
        public int FatherStatus { get; set; }
        public int Sequence { get; set; }
    }

    [TableNameAttribute (TableName)]
    [AutoIncrementalId (true)]
    public class TBTaskFatherTrans
    {
        public const string TableName = "TBTaskFatherTrans";
        public int Id { get; set; }

        // Action Type (Downward or Upward)
        public int ActionType { get; set; }
        public int FromStatus { get; set; }
        public int ToStatus { get; set; }
        public string TaskEventClass { get; set; }
    }
}
