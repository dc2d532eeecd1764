/*
 * Records one counted quantity of a material with batch, serial, tag and split values, an optional
 * bin location and two stock type references, Stocktype and DstStocktype, all written through
 * SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;


namespace MOT.Communication.Datatypes.Warehousing
{
    public class MInventoryCount : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MInventoryCount";
        }

        private string _BatchNumber;
        /// <summary>
        /// Spelled BinlocationId here, and the name string passed to SetProperty uses the same
        /// spelling, so code written against BinLocationId in sibling types must use this exact
        /// name.
        /// </summary>
        private System.Nullable<int> _BinlocationId;
        /// <summary>
        /// Both stock type fields hold IStockType references and start null; this class neither
        /// requires them to be set nor requires them to differ.
        /// </summary>
        private IStockType _DstStocktype;
        private int _MaterialMasterId;
        private int _Quantity;
        private string _SerialNumber;
        /// <summary>
        /// SplitValue is a nullable int here, so an unset value stays null rather than 0.
        /// </summary>
        private System.Nullable<int> _SplitValue;
        private IStockType _Stocktype;
        private string _TagNumber;

        public string BatchNumber {
			get { 
				return this._BatchNumber; 
			}
			set{ 
				base.SetProperty(ref  this._BatchNumber, value, "BatchNumber"); 
			}
		}

        public System.Nullable<int> BinlocationId {
			get { 
				return this._BinlocationId; 
			}
			set{ 
				base.SetProperty(ref  this._BinlocationId, value, "BinlocationId"); 
			}
		}

        public IStockType DstStocktype {
			get { 
				return this._DstStocktype; 
			}
			set{ 
				base.SetProperty(ref  this._DstStocktype, value, "DstStocktype"); 
			}
		}

        public int MaterialMasterId {
			get { 
				return this._MaterialMasterId; 
			}
			set{ 
				base.SetProperty(ref  this._MaterialMasterId, value, "MaterialMasterId"); 
			}
		}

        public int Quantity {
			get { 
				return this._Quantity; 
			}
			set{ 
				base.SetProperty(ref  this._Quantity, value, "Quantity"); 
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

        public System.Nullable<int> SplitValue {
			get { 
				return this._SplitValue; 
			}
			set{ 
				base.SetProperty(ref  this._SplitValue, value, "SplitValue"); 
			}
		}

        public IStockType Stocktype {
			get { 
				return this._Stocktype; 
			}
			set{ 
				base.SetProperty(ref  this._Stocktype, value, "Stocktype"); 
			}
		}

        public string TagNumber {
			get { 
				return this._TagNumber; 
			}
			set{ 
				base.SetProperty(ref  this._TagNumber, value, "TagNumber"); 
			}
		}
	}
}
