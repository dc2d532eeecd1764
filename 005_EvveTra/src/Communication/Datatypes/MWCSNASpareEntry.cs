/*
 * One row of the list that RetrieveMaterialListRelatedToTaskInVanStock returns for a van id. It
 * combines a spare part number, quantities and dates with the customer, job and appointment data
 * of the task the row belongs to. Each field is wrapped by a property whose setter calls the base
 * class SetProperty with the property name as a string, so a rename must update that string too.
 * Fields are declared alphabetically, in the same order as their properties.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;

namespace EvveTra.Communication.Datatypes {
	public class  MWCSNASpareEntry : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean {
		private String    _BinInv;
		private String    _CustomerCity;
		private String    _CustomerName;
		private String    _CustomerPhone;
		private String    _CustomerPhone2;
		private String    _CustomerStreet;
		private String    _CustomerZip;
		/// <summary>
		/// DlDate and DlQty are nullable while PoQty is not. A missing delivery therefore reads as
		/// null, but a missing PoQty reads as 0.
		/// </summary>
		private DateTime? _DlDate;
		private int?      _DlQty;
		private String    _JobNote;
		private String    _JobNumber;
		private String    _JobStatus;
		/// <summary>
		/// Both appointment dates are nullable, so a task with no past or no next appointment
		/// carries null here.
		/// </summary>
		private DateTime? _LastAppointmentDate;
		private DateTime? _NextAppointmentDate;
		private DateTime? _PoDate;
		private int       _PoQty;
		private String    _SpareNumber;
		/// <summary>
		/// Stored as a long, while several calls in MonoServiceEvveTra take a task id as an int.
		/// Passing this value there needs a cast, and that cast cannot hold values above
		/// 2147483647.
		/// </summary>
		private long      _TaskID;
		public virtual String getJavaEntityClassName() { return "ch.evvirel.whirlpool.monomot.comm.datatypes.MWCSNASpareEntry" ; }
		public String BinInv {
			get { return _BinInv; }
			set { SetProperty( ref _BinInv, value, "BinInv" ); }
		}
		public String CustomerCity {
			get { return _CustomerCity; }
			set { SetProperty( ref _CustomerCity, value, "CustomerCity" ); }
		}
		public String CustomerName {
			get { return _CustomerName; }
			set { SetProperty( ref _CustomerName, value, "CustomerName" ); }
		}
		public String CustomerPhone {
			get { return _CustomerPhone; }
			set { SetProperty( ref _CustomerPhone, value, "CustomerPhone" ); }
		}
		public String CustomerPhone2 {
			get { return _CustomerPhone2; }
			set { SetProperty( ref _CustomerPhone2, value, "CustomerPhone2" ); }
		}
		public String CustomerStreet {
			get { return _CustomerStreet; }
			set { SetProperty( ref _CustomerStreet, value, "CustomerStreet" ); }
		}
		public String CustomerZip {
			get { return _CustomerZip; }
			set { SetProperty( ref _CustomerZip, value, "CustomerZip" ); }
		}
		public DateTime? DlDate {
			get { return _DlDate; }
			set { SetProperty( ref _DlDate, value, "DlDate" ); }
		}
		public int? DlQty {
			get { return _DlQty; }
			set { SetProperty( ref _DlQty, value, "DlQty" ); }
		}
		public String JobNote {
			get { return _JobNote; }
			set { SetProperty( ref _JobNote, value, "JobNote" ); }
		}
		public String JobNumber {
			get { return _JobNumber; }
			set { SetProperty( ref _JobNumber, value, "JobNumber" ); }
		}
		public String JobStatus {
			get { return _JobStatus; }
			set { SetProperty( ref _JobStatus, value, "JobStatus" ); }
		}
		public DateTime? LastAppointmentDate {
			get { return _LastAppointmentDate; }
			set { SetProperty( ref _LastAppointmentDate, value, "LastAppointmentDate" ); }
		}
		public DateTime? NextAppointmentDate {
			get { return _NextAppointmentDate; }
			set { SetProperty( ref _NextAppointmentDate, value, "NextAppointmentDate" ); }
		}
		public DateTime? PoDate {
			get { return _PoDate; }
			set { SetProperty( ref _PoDate, value, "PoDate" ); }
		}
		public int PoQty {
			get { return _PoQty; }
			set { SetProperty( ref _PoQty, value, "PoQty" ); }
		}
		public String SpareNumber {
			get { return _SpareNumber; }
			set { SetProperty( ref _SpareNumber, value, "SpareNumber" ); }
		}
		public long TaskID {
			get { return _TaskID; }
			set { SetProperty( ref _TaskID, value, "TaskID" ); }
		}
	};  // class MWCSNASpareEntry
}; // package
