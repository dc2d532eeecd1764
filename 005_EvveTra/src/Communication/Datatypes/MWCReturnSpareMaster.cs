/*
 * Holds a material master id together with a from/to production range. Each property is set
 * through the base class SetProperty under its own name string.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCReturnSpareMaster : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		/// <summary>
		/// A non-nullable int, so an id that is never set reads as 0 rather than null.
		/// </summary>
		private int    _MaterialMasterId;
		/// <summary>
		/// Both range bounds are kept as strings, so no date parsing or check that From comes
		/// before To happens here.
		/// </summary>
		private String _ProductionFrom;
		private String _ProductionTo;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCReturnSpareMaster" ; }
		public int MaterialMasterId {
			get { return _MaterialMasterId; }
			set { SetProperty( ref _MaterialMasterId, value, "MaterialMasterId" ); }
		}
		public String ProductionFrom {
			get { return _ProductionFrom; }
			set { SetProperty( ref _ProductionFrom, value, "ProductionFrom" ); }
		}
		public String ProductionTo {
			get { return _ProductionTo; }
			set { SetProperty( ref _ProductionTo, value, "ProductionTo" ); }
		}
	};  // class MWCReturnSpareMaster
}; // package
