/*
 * Describes one available stock position of a material: storage location id and name, quantity and
 * optional total quantity, batch, serial and split value, stock type, expected delivery date and a
 * van stock flag, with every property but MaterialMaster written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Storage.OM;
using System;


namespace MOT.Communication.Datatypes.Warehousing
{
    public class MAvailableMaterial : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MAvailableMaterial";
        }

        private string _BatchNr;
        private Nullable<System.DateTime> _ExpectedDeliveryDate;
        private int _MaterialMasterId;
        /// <summary>
        /// A plain auto-property that skips SetProperty, unlike the rest of the class; nothing here
        /// keeps this object and MaterialMasterId pointing at the same material, so callers set
        /// both when they need them to agree.
        /// </summary>
        public MaterialMaster MaterialMaster { get; set; }

        /// <summary>
        /// Quantity is a non-nullable int that reads 0 when unset, while TotalQuantity is nullable
        /// and may be absent; neither is computed from the other.
        /// </summary>
        private int _Quantity;
        private string _Serial;
        /// <summary>
        /// SplitValue is a string here, whereas MInventory declares it as int and MInventoryCount
        /// as nullable int, so copying between these types needs a conversion.
        /// </summary>
        private string _SplitValue;
        private MStockType _Stocktype;
        private int _StorageLocationId;
        private string _StorageLocationName;
        private Nullable<int> _TotalQuantity;

        private bool _VanStock;

		public string BatchNr {
			get { 
				return this._BatchNr; 
			}
			set{ 
				base.SetProperty(ref  this._BatchNr, value, "BatchNr"); 
			}
		}

		/// <summary>
		/// Null when no date is set.
		/// </summary>
		public Nullable<System.DateTime> ExpectedDeliveryDate {
			get { 
				return this._ExpectedDeliveryDate; 
			}
			set{ 
				base.SetProperty(ref  this._ExpectedDeliveryDate, value, "ExpectedDeliveryDate"); 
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

		public string Serial {
			get { 
				return this._Serial; 
			}
			set{ 
				base.SetProperty(ref  this._Serial, value, "Serial"); 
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

		public MStockType Stocktype {
			get { 
				return this._Stocktype; 
			}
			set{ 
				base.SetProperty(ref  this._Stocktype, value, "Stocktype"); 
			}
		}

		public int StorageLocationId {
			get { 
				return this._StorageLocationId; 
			}
			set{ 
				base.SetProperty(ref  this._StorageLocationId, value, "StorageLocationId"); 
			}
		}

		public string StorageLocationName {
			get { 
				return this._StorageLocationName; 
			}
			set{ 
				base.SetProperty(ref  this._StorageLocationName, value, "StorageLocationName"); 
			}
		}

		public Nullable<int> TotalQuantity {
			get { 
				return this._TotalQuantity; 
			}
			set{ 
				base.SetProperty(ref  this._TotalQuantity, value, "TotalQuantity"); 
			}
		}

		public bool VanStock {
			get { 
				return this._VanStock; 
			}
			set{ 
				base.SetProperty(ref  this._VanStock, value, "VanStock"); 
			}
		}
	}
}
