/*
 * Plain record of a row in tbnetworkstorage that ties a task and a task allocation to a network,
 * with a status, a state text, a process name and an ignored flag. All members are auto-properties
 * with no change notification, and besides NetworkId it carries the full MNetwork object.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

using MOT.Communication.Datatypes.Networks;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class NetworkStorageEntry 
    {

        public const string TableName = "tbnetworkstorage";


        public int Id
        {
            get;
            set;
        }

        public int TaskId
        {
            get;
            set;
        }

        public int TaskAllocId
        {
            get;
            set;
        }

        public int Status
        {
            get;set;
        }

        public string NetworkState
        {
            get;
            set;
        }

        public bool Ignored
        {
            get;
            set;
        }

        public string NetworkProcessName
        {
            get;
            set;
        }

        public int NetworkId
        {
            get;
            set;
        }

        public MNetwork Network
        {
            get;
            set;
        }
    }
}
