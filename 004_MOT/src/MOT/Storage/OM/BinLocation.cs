/*
 * Bindable row type for tbbinlocation, holding an Id, a Name and a StorageLocationId. Every
 * property setter goes through SetProperty from BindableBase. The copy constructor fills the type
 * from any IBinLocation.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Sql.warehousing;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(BinLocation.TableName)]
    [AutoIncrementalId(false)]
    public class BinLocation : BindableBase, IBinLocation
    {
        public const string TableName = "tbbinlocation";

        public BinLocation()
        {
        }

        /// <summary>
        /// Only Id and Name are copied, so StorageLocationId stays 0. The constructor writes the
        /// backing fields directly, which means SetProperty is not called for these two values.
        /// </summary>
        public BinLocation(IBinLocation bl)
        {
            _id = bl.Id;
            _name = bl.Name;
        }

        private int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        int _storageLocationId;
        public int StorageLocationId
        {
            get
            {
                return _storageLocationId;
            }
            set
            {
                SetProperty(ref _storageLocationId, value);
            }
        }
    }
}
