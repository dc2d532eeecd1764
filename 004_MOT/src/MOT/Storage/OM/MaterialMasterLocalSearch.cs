/*
 * Row type for tbmaterialmasterlocalsearch that pairs a timestamp with a material master id.
 * AutoIncrementalId(true) lets the storage layer assign Id.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using System;

namespace MOT.Storage.OM
{
    [AutoIncrementalId(true)]
    [TableName(TableName)]
    public class MaterialMasterLocalSearch
    {
        public const string TableName = "tbmaterialmasterlocalsearch";

        public DateTime SearchDT { get; set; }
        
        public int Id { get; set; }

        /// <summary>
        /// Points at Id in matmastdb.tbmaterialmaster. The loaded object goes into the Transient
        /// MaterialMaster property, which is not stored.
        /// </summary>
        [ForeignKey("matmastdb.tbmaterialmaster", "Id", "MaterialMaster")]
        public int MaterialMasterId { get; set; }
        [Transient]
        public MaterialMaster MaterialMaster { get; set; }
    }
}
