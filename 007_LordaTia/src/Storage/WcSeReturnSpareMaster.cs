/*
 * Row for tbreturnsparemaster. With AutoIncrementalId(false), Id is not generated by the database;
 * the storage writes the id it is given.
 */
using EvviRel.AppBase.Db;

namespace LordaTia.Storage
{
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class WcSeReturnSpareMaster
    {
        public const string TableName = "tbreturnsparemaster";

        public int Id { get; set; }
        public int MaterialMasterid { get; set; }
        public string ProductionFrom { get; set; }
        public string ProductionTo { get; set; }
    }
}
