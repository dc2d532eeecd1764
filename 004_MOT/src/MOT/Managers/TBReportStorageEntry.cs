/*
 * Database row for the tbreportstorage table, with an auto-incremented id. Each row links a report
 * to an entity and a task allocation and records its type, sequence, status, source and
 * destination states, extra info and creation time. The report body is stored as a protected
 * serialized blob.
 */
using System;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;

namespace MOT.Managers
{
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class TBReportStorageEntry
    {
        public const string TableName = "tbreportstorage";

        /// <summary>
        /// Task is explicitly 1, so Calendar and Location follow as 2 and 3.
        /// </summary>
        public enum EntityType
        {
            Task        = 1,
            Calendar,
            Location,
        }

        private Int32 _Id;

        public Int32 Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        
        #region ENTITY FIELDS GETER METHODS
        public int EntityTemplReportTemplId { get; set; }
        public int EntityID { get; set; }
        public int Entity { get; set; }
        #endregion

        public int TaskAllocId { get; set; }
        public int ReportType { get; set; }

        public int Sequence { get; set; }
        public int Status { get; set; }
        
        public int SourceState { get; set; }
        public int DestinationState { get; set; }

        public string AdditionalInfo { get; set; }

        public DateTime? CreateDt { get; set; }

        /// <summary>
        /// Value is persisted as a protected blob rather than as separate columns.
        /// </summary>
        [BlobSerialized(Protected=true)]
        public IBean Value { get; set; }

        public TBReportStorageEntry()
        {
        }


    }
}
