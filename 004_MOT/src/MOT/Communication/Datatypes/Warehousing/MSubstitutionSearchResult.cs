/*
 * Bean for one material entry: its id, key and description, the id and key of a parent material, a
 * price kept as text, a managed flag and three availability flags. All setters go through
 * BindableBase.SetProperty, and nothing is computed or validated in this class.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MSubstitutionSearchResult : BindableBase, IBean{

        public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MSubstitutionSearchResult";
        }
        /// <summary>
        /// The three availability flags (central, local, vanstock) are independent booleans, so any
        /// combination can be set, including all false.
        /// </summary>
        private bool _CentralWhAvailable;
        private bool _LocalWhAvailable;
        private bool _Managed;
        private string _MaterialDescription;
        private int _MaterialId;
        private string _MaterialKey;
        /// <summary>
        /// ParentKey and ParentMaterialId are set separately, so nothing here keeps them consistent
        /// with each other.
        /// </summary>
        private string _ParentKey;
        private int _ParentMaterialId;
        /// <summary>
        /// Held as a string, so this class does no numeric parsing or currency handling on the
        /// price.
        /// </summary>
        private string _UnitPrice;
        private bool _VanstockAvailable;

        public bool CentralWhAvailable
        {
            get { return _CentralWhAvailable; }
            set { SetProperty(ref _CentralWhAvailable, value); }
        }

        public bool LocalWhAvailable
        {
            get { return _LocalWhAvailable; }
            set { SetProperty(ref _LocalWhAvailable, value); }
        }

        public bool Managed
        {
            get { return _Managed; }
            set { SetProperty(ref _Managed, value); }
        }

        public string MaterialDescription
        {
            get { return _MaterialDescription; }
            set { SetProperty(ref _MaterialDescription, value); }
        }

        public int MaterialId
        {
            get { return _MaterialId; }
            set { SetProperty(ref _MaterialId, value); }
        }
        
        public string MaterialKey
        {
            get { return _MaterialKey; }
            set { SetProperty(ref _MaterialKey, value); }
        }

        public string ParentKey
        {
            get { return _ParentKey; }
            set { SetProperty(ref _ParentKey, value); }
        }
        
        public int ParentMaterialId
        {
            get { return _ParentMaterialId; }
            set { SetProperty(ref _ParentMaterialId, value); }
        }

        public string UnitPrice
        {
            get { return _UnitPrice; }
            set { SetProperty(ref _UnitPrice, value); }
        }

        public bool VanstockAvailable
        {
            get { return _VanstockAvailable; }
            set { SetProperty(ref _VanstockAvailable, value); }
        }

    }
}
