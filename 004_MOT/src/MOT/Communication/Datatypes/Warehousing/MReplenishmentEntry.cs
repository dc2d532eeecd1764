/*
 * Holds the replenishment settings of one material (active flag, min and max stock, last order
 * date and quantity, a default bin location name and the material) and defines equality and
 * hashing over them. The object-typed Equals compares against any IReplenishmentEntry, while the
 * typed Equals and GetHashCode cover a larger set of fields. DefaultBinLocName takes part in none
 * of them.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MReplenishmentEntry : BindableBase, IBean, IReplenishmentEntry, IEquatable<MReplenishmentEntry>
    {
        /// <summary>
        /// Returns false for null or for any object that is not an IReplenishmentEntry, then
        /// compares Active, LastOrderDate, LastOrderQuantity, MaterialMasterId, MaxStock and
        /// MotCreated one by one and stops at the first difference; MinStock and MMaterialMaster
        /// are not compared here.
        /// </summary>
        public override bool Equals(object o)
        {
            var o2 = o as MOT.Communication.Datatypes.Warehousing.IReplenishmentEntry;
            if (o2 == null)
            {
                return false;
            }

            if (this.Active != o2.Active)
            {
                return false;
            }
            // object.Equals treats two null nullables as equal, so two entries without a last
            // order date match on this field.
            if (!object.Equals(this.LastOrderDate, o2.LastOrderDate))
            {
                return false;
            }
            if (!object.Equals(this.LastOrderQuantity, o2.LastOrderQuantity))
            {
                return false;
            }
            if (!object.Equals(this.MaterialMasterId, o2.MaterialMasterId))
            {
                return false;
            }
            if (!object.Equals(this.MaxStock, o2.MaxStock))
            {
                return false;
            }
            if (!object.Equals(this.MotCreated, o2.MotCreated))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Compares the same six fields plus MinStock and MMaterialMaster, the latter through the
        /// default comparer for IMaterialMaster; lifted == on the nullable fields counts two nulls
        /// as equal and a null against a value as unequal.
        /// </summary>
        public bool Equals(MReplenishmentEntry other)
        {
            if ((other != null)
                && (this.Active == other.Active)
                && (this.LastOrderDate == other.LastOrderDate)
                && (this.LastOrderQuantity == other._LastOrderQuantity)
                && EqualityComparer<IMaterialMaster>.Default.Equals(this.MMaterialMaster, other.MMaterialMaster)
                && (this.MaterialMasterId == other.MaterialMasterId)
                && (this.MaxStock == other.MaxStock)
                && (this.MinStock == other.MinStock)
                && (this.MotCreated == other.MotCreated))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folds eight values into one int, starting from a constant seed and, for each value,
        /// multiplying by a constant and adding that value's hash; null nullables and a null
        /// MMaterialMaster add 0. Only the first product is marked unchecked, and the rest follows
        /// the project's overflow setting, which by default wraps.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((((unchecked(-311342924 * -1521134295) + this.Active.GetHashCode()) * -1521134295 + this.LastOrderDate.GetHashCode()) * -1521134295 + this.LastOrderQuantity.GetHashCode()) * -1521134295 + EqualityComparer<IMaterialMaster>.Default.GetHashCode(this.MMaterialMaster)) * -1521134295 + this.MaterialMasterId.GetHashCode()) * -1521134295 + this.MaxStock.GetHashCode()) * -1521134295 + this.MinStock.GetHashCode()) * -1521134295 + this.MotCreated.GetHashCode();
        }
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MReplenishmentEntry";
        }

        private bool _Active;

        private string _DefaultBinLocName;
        private System.Nullable<DateTime> _LastOrderDate;
        private System.Nullable<Int32> _LastOrderQuantity;
        /// <summary>
        /// Stored separately from MaterialMasterId; nothing in this class keeps the two in step.
        /// </summary>
        private IMaterialMaster _MMaterialMaster;
        private System.Int32 _MaterialMasterId;
        private System.Int32 _MaxStock;
        private System.Int32 _MinStock;
        private System.Boolean _MotCreated;

		public bool Active {
			get { 
				return this._Active; 
			}
			set{ 
				base.SetProperty(ref  this._Active, value, "Active"); 
			}
		}

		public string DefaultBinLocName {
			get { 
				return this._DefaultBinLocName; 
			}
			set{ 
				base.SetProperty(ref  this._DefaultBinLocName, value, "DefaultBinLocName"); 
			}
		}

		public System.Nullable<System.DateTime> LastOrderDate {
			get { 
				return this._LastOrderDate; 
			}
			set{ 
				base.SetProperty(ref  this._LastOrderDate, value, "LastOrderDate"); 
			}
		}

		public System.Nullable<int> LastOrderQuantity {
			get { 
				return this._LastOrderQuantity; 
			}
			set{ 
				base.SetProperty(ref  this._LastOrderQuantity, value, "LastOrderQuantity"); 
			}
		}

		public IMaterialMaster MMaterialMaster {
			get { 
				return this._MMaterialMaster; 
			}
			set{ 
				base.SetProperty(ref  this._MMaterialMaster, value, "MMaterialMaster"); 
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

		/// <summary>
		/// MaxStock and MinStock are plain ints, and no ordering between them is enforced here.
		/// </summary>
		public int MaxStock {
			get { 
				return this._MaxStock; 
			}
			set{ 
				base.SetProperty(ref  this._MaxStock, value, "MaxStock"); 
			}
		}

		public int MinStock {
			get { 
				return this._MinStock; 
			}
			set{ 
				base.SetProperty(ref  this._MinStock, value, "MinStock"); 
			}
		}

		public bool MotCreated {
			get { 
				return this._MotCreated; 
			}
			set{ 
				base.SetProperty(ref  this._MotCreated, value, "MotCreated"); 
			}
		}
	}
}
