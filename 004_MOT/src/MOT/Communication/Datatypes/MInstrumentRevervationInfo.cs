/*
 * Holds four text values, each kept in a private backing field and written through the inherited
 * SetProperty. Nothing here checks, parses or combines them.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MInstrumentRevervationInfo: BindableBase, IBean
    {
        // MInstrumentRevervationInfo attributes
        private string _DateInterval;
        private string _Description;
        private string _OrderInfo;
        private string _VanStockInfo;
         
        public string DateInterval
        {
            get { return _DateInterval; }
            set { SetProperty(ref _DateInterval, value); }
        }
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }
        public string OrderInfo
        {
            get { return _OrderInfo; }
            set { SetProperty(ref _OrderInfo, value); }
        }
        public string VanStockInfo
        {
            get { return _VanStockInfo; }
            set { SetProperty(ref _VanStockInfo, value); }
        }
    
        /// <summary>
        /// Returns a fixed dotted class name whose last segment matches this class's own name. It
        /// is virtual, so a subclass can report a different name.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MInstrumentRevervationInfo";
        }
    }
}
