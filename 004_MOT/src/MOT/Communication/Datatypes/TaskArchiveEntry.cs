/*
 * Describes one archived task as an optional date, a name, and a zip code with its city, every
 * value written through SetProperty; TaskArchiveResponse carries these entries in a list.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    public class TaskArchiveEntry : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.TaskArchiveEntry";
        }

        private System.Nullable<System.DateTime> _Date;
        private string _Name;
        private string _ZipCity;
        private string _ZipCode;

		/// <summary>
		/// Nullable, so an entry may carry no date at all, and null stays null rather than becoming
		/// a default DateTime.
		/// </summary>
		public System.Nullable<System.DateTime> Date {
			get { 
				return this._Date; 
			}
			set{ 
				base.SetProperty(ref  this._Date, value, "Date"); 
			}
		}
        public string Name {
			get { 
				return this._Name; 
			}
			set{ 
				base.SetProperty(ref  this._Name, value, "Name"); 
			}
		}

		/// <summary>
		/// City and code are two separate strings here, not an MZipCity object.
		/// </summary>
		public string ZipCity {
			get { 
				return this._ZipCity; 
			}
			set{ 
				base.SetProperty(ref  this._ZipCity, value, "ZipCity"); 
			}
		}

		public string ZipCode {
			get { 
				return this._ZipCode; 
			}
			set{ 
				base.SetProperty(ref  this._ZipCode, value, "ZipCode"); 
			}
		}
	}
}
