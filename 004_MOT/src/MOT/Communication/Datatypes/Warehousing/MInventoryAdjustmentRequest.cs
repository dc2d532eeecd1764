/*
 * Carries the values of one stock adjustment for a material: quantity, reason text, optional bin
 * location, and batch, serial and split strings, each written through SetProperty under its own
 * name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;


namespace MOT.Communication.Datatypes.Warehousing
{
    public class MInventoryAdjustmentRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MInventoryAdjustmentRequest";
        }

        private string _BatchNumber;
        private System.Nullable<int> _BinLocationId;
        private int _MaterialMasterId;
        /// <summary>
        /// Quantity is a plain int; nothing in this class restricts its sign or range, so any int
        /// value is stored as given.
        /// </summary>
        private int _Quantity;
        private string _Reason;
        private string _SerialNumber;
        /// <summary>
        /// SplitValue is a string here, as in MAvailableMaterial, not an int as in MInventory.
        /// </summary>
        private string _SplitValue;

		public string BatchNumber {
			get { 
				return this._BatchNumber; 
			}
			set{ 
				base.SetProperty(ref  this._BatchNumber, value, "BatchNumber"); 
			}
		}

        /// <summary>
        /// Nullable, so a request may name no bin location.
        /// </summary>
        public System.Nullable<int> BinLocationId {
			get { 
				return this._BinLocationId; 
			}
			set{ 
				base.SetProperty(ref  this._BinLocationId, value, "BinLocationId"); 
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

        public string Reason {
			get { 
				return this._Reason; 
			}
			set{ 
				base.SetProperty(ref  this._Reason, value, "Reason"); 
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

		public string SplitValue {
			get { 
				return this._SplitValue; 
			}
			set{ 
				base.SetProperty(ref  this._SplitValue, value, "SplitValue"); 
			}
		}
	}
}
