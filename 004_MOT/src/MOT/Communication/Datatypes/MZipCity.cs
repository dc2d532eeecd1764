/*
 * Pairs a city name with a zip string and an int id, each kept in a private field and written only
 * through SetProperty with the matching name string.
 */
using System;

namespace MOT.Communication.Datatypes
{
	public class MZipCity : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
	{
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.MZipCity";
		}

		private string _City;
		private int _Id;
		private System.String _Zip;

		public string City {
			get { 
				return this._City; 
			}
			set{ 
				base.SetProperty(ref  this._City, value, "City"); 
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

		/// <summary>
		/// Zip is a string, so leading zeros and letters are kept exactly as given.
		/// </summary>
		public string Zip {
			get { 
				return this._Zip; 
			}
			set{ 
				base.SetProperty(ref  this._Zip, value, "Zip"); 
			}
		}
	}
}
