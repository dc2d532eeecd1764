/*
 * Holds the expected and counted quantities of one material with an optional serial number and a
 * stock type, stored through SetProperty; the difference itself is not computed in this class.
 */
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Model;
using MOT.Storage.OM;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MInventoryCountDifference : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MInventoryCountDifference";
        }

        private int _MaterialMasterId;

        /// <summary>
        /// Both quantities are plain ints that read 0 until set, so a missing value cannot be told
        /// apart from a count of zero.
        /// </summary>
        private int _QuantityCounted;
        private int _QuantityExpected;
        private string _SerialNumber;
        /// <summary>
        /// Typed as MStockType, the same type MAvailableMaterial uses, while MInventoryCount uses
        /// IStockType.
        /// </summary>
        private MStockType _Stocktype;

		public int MaterialMasterId {
			get { 
				return this._MaterialMasterId; 
			}
			set{ 
				base.SetProperty(ref  this._MaterialMasterId, value, "MaterialMasterId"); 
			}
		}

		public int QuantityCounted {
			get { 
				return this._QuantityCounted; 
			}
			set{ 
				base.SetProperty(ref  this._QuantityCounted, value, "QuantityCounted"); 
			}
		}

		public int QuantityExpected {
			get { 
				return this._QuantityExpected; 
			}
			set{ 
				base.SetProperty(ref  this._QuantityExpected, value, "QuantityExpected"); 
			}
		}

		public string SerialNumber {
			get { 
				return this._SerialNumber; 
			}
			set{ 
				base.SetProperty(ref  this._SerialNumber, value, "SerialNumber"); 
			}
		}

		public MStockType Stocktype {
			get { 
				return this._Stocktype; 
			}
			set{ 
				base.SetProperty(ref  this._Stocktype, value, "Stocktype"); 
			}
		}
	}
}
