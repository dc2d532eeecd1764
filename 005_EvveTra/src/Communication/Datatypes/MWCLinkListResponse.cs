/*
 * Result type of the synchronous GetLinkList call in MonoServiceEvveTra, wrapping all link entries
 * in one list property.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCLinkListResponse : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		/// <summary>
		/// This list is never initialized here, so callers must handle a null list as well as an
		/// empty one.
		/// </summary>
		private List<MWCLinkListElement> _ListEntries;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCLinkListResponse" ; }
		public List<MWCLinkListElement> ListEntries {
			get { return _ListEntries; }
			set { SetProperty( ref _ListEntries, value, "ListEntries" ); }
		}
	};  // class MWCLinkListResponse
}; // package
