/*
 * Plain record for a row of tbenvcode: a code type and value under a master type and value, with a
 * caption, additional info and a display sequence. All properties are auto-properties, and Vers is
 * a static field that sits outside the row.
 */
using EvviRel.AppBase.Db;

namespace MOT.Storage.OM
{
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class OmEnvCode
    {


        public const string TableName = "tbenvcode";
        public long ID
        {
            get;
            set;
        }

        public string MASTERTYPE
        {
            get;
            set;
        }
        public string MASTERVALUE
        {
            get;
            set;
        }
        public string CODETYPE
        {
            get;
            set;
        }
        public string CODEVALUE
        {
            get;
            set;
        }
        public string CAPTION
        {
            get;
            set;
        }
        public string ADDITIONALINFO
        {
            get;
            set;
        }
        public long SHOWSEQUENCE
        {
            get;
            set;
        }

        public OmEnvCode()
        {

        }

        public static readonly int Vers = 1;

    }
}
