/*
 * Plain record for a row of tbmaterialassortment that links a material master to an assortment by
 * their long Ids, with a code and a description. All properties are auto-properties with no change
 * notification.
 */
using EvviRel.AppBase.Db;

namespace MOT.Storage.OM
{
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class MaterialAssortmentOM 
    {

      
        public const string TableName = "tbmaterialassortment";
        public long ID
        {
            get;
            set;
        }

        public long MATERIALMASTER_ID
        {
            get;
            set;
        }

        public long ASSORTMENT_ID
        {
            get;
            set;
        }
        public string CODE
        {
            get;
            set;
        }
        public string DESCRIPTION
        {
            get;
            set;
        }

        public MaterialAssortmentOM()
        {

        }



        public static readonly int Vers = 1;

       
    }
}
