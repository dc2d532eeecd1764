/*
 * Same row layout as TBReportStorageEntry, but stored in the tbsentreportstorage table.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utilities;

namespace MOT.Managers
{
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class TbSentReportStorageEntry : TBReportStorageEntry
    {
        public const String TableName = "tbsentreportstorage";
        public const Int32 Vers = 1;

        public TbSentReportStorageEntry()
        {
        }

        /// <summary>
        /// Copies property values from an existing report entry into the new sent-report entry.
        /// </summary>
        public TbSentReportStorageEntry(TBReportStorageEntry e)
        {
            Cloner.CloneProperties(e, this);
        }
    }
}
