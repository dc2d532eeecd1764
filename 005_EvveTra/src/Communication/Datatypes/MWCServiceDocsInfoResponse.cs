/*
 * Result of ServiceDocsUrlInquire for a task id, a country code and a language, carrying a status
 * code, a link and an error text.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCServiceDocsInfoResponse : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		/// <summary>
		/// Status is compared against these two codes. A response that never sets Status reads 0,
		/// which equals STATUS_OK.
		/// </summary>
		public const int STATUS_OK  = 0;
		public const int STATUS_NOK = 999;
		private String _ErrorMsg;
		private String _LinkUrl;
		private int    _Status;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCServiceDocsInfoResponse" ; }
		public String ErrorMsg {
			get { return _ErrorMsg; }
			set { SetProperty( ref _ErrorMsg, value, "ErrorMsg" ); }
		}
		public String LinkUrl {
			get { return _LinkUrl; }
			set { SetProperty( ref _LinkUrl, value, "LinkUrl" ); }
		}
		public int Status {
			get { return _Status; }
			set { SetProperty( ref _Status, value, "Status" ); }
		}
	};  // class MWCServiceDocsInfoResponse
}; // package
