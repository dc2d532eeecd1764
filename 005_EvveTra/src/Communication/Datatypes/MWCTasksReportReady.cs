/*
 * Result of GetReportsReady, which sends a list of nullable report ids and gets back one bool for
 * the whole list.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCTasksReportReady : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		/// <summary>
		/// Defaults to false when it is never set.
		/// </summary>
		private bool _Result;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCTasksReportReady" ; }
		public bool Result {
			get { return _Result; }
			set { SetProperty( ref _Result, value, "Result" ); }
		}
	};  // class MWCTasksReportReady
}; // package
