using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Storage.OM
{
    /// <summary>
    /// The only key that is generated locally here. Id is assigned by the database on insert.
    /// </summary>
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class PackageBox 
    {

        public const string TableName = "tbpackagebox";

        // PRIMARY KEY AUTOINCREMENT
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// This is serialized as clob, like 'ClobSerialized' annotated properties.
        /// </summary>
        [ClobSerialized]
        public MPackageBoxInfo Val
        {
            get;
            set;
        }

    }
}
