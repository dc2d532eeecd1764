/*
 * Models an inventory task with int codes for its type and status, its ids and location fields,
 * and two read-only texts built from those values; it also lazily creates an int-keyed string
 * dictionary on first read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Model;
using MOT.Sql.sync;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MInventoryTask : BindableBase, IBean, IInventoryTask
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MInventoryTask";
        }

        /// <summary>
        /// Type codes that TaskTypeDescription recognises; Type itself is a plain int and accepts
        /// any value.
        /// </summary>
        public const int TYPE_FULL = 10;
        public const int TYPE_PARTIAL = 20;

        /// <summary>
        /// Status codes; Status is a plain int, and nothing in this class checks it against these
        /// values or enforces an order between them.
        /// </summary>
        public const int STATUS_NEW = 10;
        public const int STATUS_EXECUTING = 20;
        public const int STATUS_DONE = 30;
        public const int STATUS_ABORTED = 210;

        private System.Nullable<int> _BoId;
        private System.String _Description;

        /// <summary>
        /// Joins TaskId and Description with a dash, e.g. TaskId 42 and Description "Shelf A" give
        /// "42 - Shelf A"; a null Description gives "42 - ".
        /// </summary>
        public string TaskDescription { get { return String.Format("{0} - {1}", TaskId, Description); } }

        public string TaskTypeDescription
        {
            get
            {
                // Type 10 and 20 get their text from the application's Translate call with a key
                // and a plain word; any other value, including an unset 0, returns a fixed English
                // text that is not translated.
                switch (Type)
                {
                    case TYPE_FULL:
                        return EvviRel.AppBase.MApplication.Translate("CreateInventoryTasks_FullCount", "Full");
                    case TYPE_PARTIAL:
                        return EvviRel.AppBase.MApplication.Translate("CreateInventoryTasks_PartialCount", "Partial");
                    default:
                        return "Unknown Task Type";
                }
            }

        }
        private System.String _ITHID;
        private Dictionary<Int32, String> _fixedPlaceLayoutDictionary;

        private System.Int32 _SlId;
        private System.String _SlName;
        private System.Boolean _SlVan;
        private System.Int32 _Status;
        private System.Int32 _TaskId;
        private System.Int32 _Type;

		public System.Nullable<int> BoId {
			get { 
				return this._BoId; 
			}
			set{ 
				base.SetProperty(ref  this._BoId, value, "BoId"); 
			}
		}

		public string Description {
			get { 
				return this._Description; 
			}
			set{ 
				base.SetProperty(ref  this._Description, value, "Description"); 
			}
		}

        public Dictionary<int, String> FixedPlaceLayoutDictionary
        {
            get
            {
                // Created on first read and kept afterwards, so callers always get the same
                // non-null dictionary; there is no setter, and it does not go through SetProperty.
                if (this._fixedPlaceLayoutDictionary == null)
                {
                    this._fixedPlaceLayoutDictionary = new Dictionary<Int32, String>();
                }

                return this._fixedPlaceLayoutDictionary;
            }
        }

		public string ITHID {
			get { 
				return this._ITHID; 
			}
			set{ 
				base.SetProperty(ref  this._ITHID, value, "ITHID"); 
			}
		}

		public int SlId {
			get { 
				return this._SlId; 
			}
			set{ 
				base.SetProperty(ref  this._SlId, value, "SlId"); 
			}
		}

		public string SlName {
			get { 
				return this._SlName; 
			}
			set{ 
				base.SetProperty(ref  this._SlName, value, "SlName"); 
			}
		}

		public bool SlVan {
			get { 
				return this._SlVan; 
			}
			set{ 
				base.SetProperty(ref  this._SlVan, value, "SlVan"); 
			}
		}

		public int Status {
			get { 
				return this._Status; 
			}
			set{ 
				base.SetProperty(ref  this._Status, value, "Status"); 
			}
		}

		public int TaskId {
			get { 
				return this._TaskId; 
			}
			set{ 
				base.SetProperty(ref  this._TaskId, value, "TaskId"); 
			}
		}

		public int Type {
			get { 
				return this._Type; 
			}
			set{ 
				base.SetProperty(ref  this._Type, value, "Type"); 
			}
		}
	}
}
