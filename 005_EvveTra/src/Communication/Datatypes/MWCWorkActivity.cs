/*
 * One work activity, as returned in the list from GetWorkActivities. UpdateWorkActivity sends back
 * an id and a time in the same shape.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCWorkActivity : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		private String    _Description;
		/// <summary>
		/// This int is the id that UpdateWorkActivity takes to identify the activity.
		/// </summary>
		private int       _Id;
		/// <summary>
		/// Nullable, so an activity without a time reads as null.
		/// </summary>
		private DateTime? _Time;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCWorkActivity" ; }
		public String Description {
			get { return _Description; }
			set { SetProperty( ref _Description, value, "Description" ); }
		}
		public int Id {
			get { return _Id; }
			set { SetProperty( ref _Id, value, "Id" ); }
		}
		public DateTime? Time {
			get { return _Time; }
			set { SetProperty( ref _Time, value, "Time" ); }
		}
	};  // class MWCWorkActivity
}; // package
