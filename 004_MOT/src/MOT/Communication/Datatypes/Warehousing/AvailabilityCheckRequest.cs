/*
 * Gathers the inputs of an availability query for one material master id and one warehouse id,
 * with an optional quantity and task id, a van stock flag and a free custom criteria string, all
 * written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;


namespace MOT.Communication.Datatypes.Warehousing
{
    public class AvailabilityCheckRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.AvailabilityCheckRequest";
        }

        /// <summary>
        /// The two ids are plain ints that read 0 when unset, while Quantity and TaskId are
        /// nullable so their absence can be carried as null.
        /// </summary>
        private string _CustomCriteria;
        private bool _IncludeVanstocks;
        private int _MaterialMasterId;
        private System.Nullable<int> _Quantity;
        private System.Nullable<int> _TaskId;
        private int _WareHouseId;

		/// <summary>
		/// A free string; this class checks no format on it.
		/// </summary>
		public string CustomCriteria {
			get { 
				return this._CustomCriteria; 
			}
			set{ 
				base.SetProperty(ref  this._CustomCriteria, value, "CustomCriteria"); 
			}
		}

		/// <summary>
		/// False until set.
		/// </summary>
		public bool IncludeVanstocks {
			get { 
				return this._IncludeVanstocks; 
			}
			set{ 
				base.SetProperty(ref  this._IncludeVanstocks, value, "IncludeVanstocks"); 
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

		public System.Nullable<int> Quantity {
			get { 
				return this._Quantity; 
			}
			set{ 
				base.SetProperty(ref  this._Quantity, value, "Quantity"); 
			}
		}

		public System.Nullable<int> TaskId {
			get { 
				return this._TaskId; 
			}
			set{ 
				base.SetProperty(ref  this._TaskId, value, "TaskId"); 
			}
		}

		public int WareHouseId {
			get { 
				return this._WareHouseId; 
			}
			set{ 
				base.SetProperty(ref  this._WareHouseId, value, "WareHouseId"); 
			}
		}
	}
}
