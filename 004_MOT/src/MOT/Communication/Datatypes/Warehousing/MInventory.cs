/*
 * Represents one inventory record for a material, with its own int id, an external id string, an
 * optional bin location, quantity, batch, serial, tag and split values, and both the material
 * master id and the material object itself.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System;


namespace MOT.Communication.Datatypes.Warehousing
{
    public class MInventory : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MInventory";
        }

        private string _BatchNumber;
        private Nullable<int> _BinLocationId;
        private string _ExternalId;
        private int _Id;
        /// <summary>
        /// The material object and MaterialMasterId are stored separately, each through its own
        /// setter, so nothing here ties one to the other; changing one leaves the other as it was.
        /// </summary>
        private IMaterialMaster _MaterialMaster;
        private int _MaterialMasterId;
        /// <summary>
        /// Quantity and SplitValue are non-nullable ints and read 0 before being set, unlike
        /// BinLocationId, which can be null.
        /// </summary>
        private int _Quantity;
        private string _SerialNumber;
        private int _SplitValue;
        private string _TagNumber;

		public string BatchNumber {
			get { 
				return this._BatchNumber; 
			}
			set{ 
				base.SetProperty(ref  this._BatchNumber, value, "BatchNumber"); 
			}
		}

		public Nullable<int> BinLocationId {
			get { 
				return this._BinLocationId; 
			}
			set{ 
				base.SetProperty(ref  this._BinLocationId, value, "BinLocationId"); 
			}
		}

		/// <summary>
		/// ExternalId is a free string kept beside the numeric Id; this class never derives either
		/// from the other.
		/// </summary>
		public string ExternalId {
			get { 
				return this._ExternalId; 
			}
			set{ 
				base.SetProperty(ref  this._ExternalId, value, "ExternalId"); 
			}
		}

		public int Id {
			get { 
				return this._Id; 
			}
			set{ 
				base.SetProperty(ref  this._Id, value, "Id"); 
			}
		}

		public IMaterialMaster MaterialMaster {
			get { 
				return this._MaterialMaster; 
			}
			set{ 
				base.SetProperty(ref  this._MaterialMaster, value, "MaterialMaster"); 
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

		public int SplitValue {
			get { 
				return this._SplitValue; 
			}
			set{ 
				base.SetProperty(ref  this._SplitValue, value, "SplitValue"); 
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
