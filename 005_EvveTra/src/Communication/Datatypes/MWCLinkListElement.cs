/*
 * One entry of the list returned by the getLinkList remote call, holding a link, its display text
 * and an ordering number. Each setter passes its property name as a string to the base class
 * SetProperty.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCLinkListElement : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		private String _LinkUrl;
		/// <summary>
		/// A plain int, so an entry whose sequence is never set reads as 0.
		/// </summary>
		private int    _Sequence;
		private String _Text;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCLinkListElement" ; }
		public String LinkUrl {
			get { return _LinkUrl; }
			set { SetProperty( ref _LinkUrl, value, "LinkUrl" ); }
		}
		public int Sequence {
			get { return _Sequence; }
			set { SetProperty( ref _Sequence, value, "Sequence" ); }
		}
		public String Text {
			get { return _Text; }
			set { SetProperty( ref _Text, value, "Text" ); }
		}
	};  // class MWCLinkListElement
}; // package
