/*
 * Describes a technical resource as a flat set of bindable properties: identifiers, licence
 * plates, chassis number, location text and several optional integer codes. Every setter hands its
 * backing field, the new value and the property name as a literal string to SetProperty, so a
 * renamed property needs its string changed by hand. Only Paired and PairedUser carry the
 * Transient attribute. There are no constructors or checks, so string and nullable properties
 * start null and Id and BusinessUnitId start at 0.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{
	public class MTechResource : BindableBase, IBean
	{
		#region Public properties

		private bool _paired;
		/// <summary>
		/// Transient sets these two properties apart from every other property of the class; keep
		/// the attribute when editing them.
		/// </summary>
		[Transient]
		public bool Paired
		{
			get
			{
				return _paired;
			}
			set
			{
				SetProperty(ref _paired, value, "Paired");
			}
		}
		
		private string _pairedUser;
		[Transient]
		public string PairedUser
		{
			get
			{
				return _pairedUser;
			}
			set
			{
				SetProperty(ref _pairedUser, value, "PairedUser");
			}
		}
		
		/// <summary>
		/// BusinessUnitHid is a string, separate from the int BusinessUnitId below; the setters do
		/// not keep the two in step.
		/// </summary>
		private string _BusinessUnitHid;
		public string BusinessUnitHid
		{
			get
			{
				return _BusinessUnitHid;
			}
			set
			{
				SetProperty(ref _BusinessUnitHid, value, "BusinessUnitHid");
			}
		}
		#endregion Public Properties
		#region IBean Member

		/// <summary>
		/// Returns a fixed class name string that does not depend on this C# type's own name or
		/// namespace.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MTechResource";
		}
		#endregion IBean Member

		#region Public properties

		private string _AdditionalIdNr;
		public string AdditionalIdNr
		{
			get
			{
				return _AdditionalIdNr;
			}
			set
			{
				SetProperty(ref _AdditionalIdNr, value, "AdditionalIdNr");
			}
		}
		
		private int _BusinessUnitId;
		public int BusinessUnitId
		{
			get
			{
				return _BusinessUnitId;
			}
			set
			{
				SetProperty(ref _BusinessUnitId, value, "BusinessUnitId");
			}
		}
		
		/// <summary>
		/// CategoryType, Color, DefaultMonitoringGroupId, Model and VehicleType are nullable ints,
		/// so null stays distinct from 0; Id and BusinessUnitId are not nullable and read 0 until
		/// set.
		/// </summary>
		private int? _CategoryType;
		public int? CategoryType
		{
			get
			{
				return _CategoryType;
			}
			set
			{
				SetProperty(ref _CategoryType, value, "CategoryType");
			}
		}
		
		private string _ChassisNr;
		public string ChassisNr
		{
			get
			{
				return _ChassisNr;
			}
			set
			{
				SetProperty(ref _ChassisNr, value, "ChassisNr");
			}
		}
		
		private int? _Color;
		public int? Color
		{
			get
			{
				return _Color;
			}
			set
			{
				SetProperty(ref _Color, value, "Color");
			}
		}
		
		private int? _DefaultMonitoringGroupId;
		public int? DefaultMonitoringGroupId
		{
			get
			{
				return _DefaultMonitoringGroupId;
			}
			set
			{
				SetProperty(ref _DefaultMonitoringGroupId, value, "DefaultMonitoringGroupId");
			}
		}
		
		private int _Id;
		public int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				SetProperty(ref _Id, value, "Id");
			}
		}
		
		private string _InfoCCC;
		public string InfoCCC
		{
			get
			{
				return _InfoCCC;
			}
			set
			{
				SetProperty(ref _InfoCCC, value, "InfoCCC");
			}
		}
		
		private string _InternalId;
		public string InternalId
		{
			get
			{
				return _InternalId;
			}
			set
			{
				SetProperty(ref _InternalId, value, "InternalId");
			}
		}
		
		private string _LicensePlate;
		public string LicensePlate
		{
			get
			{
				return _LicensePlate;
			}
			set
			{
				SetProperty(ref _LicensePlate, value, "LicensePlate");
			}
		}
		
		private string _LicensePlate2;
		public string LicensePlate2
		{
			get
			{
				return _LicensePlate2;
			}
			set
			{
				SetProperty(ref _LicensePlate2, value, "LicensePlate2");
			}
		}
		
		private string _LocationInfo;
		public string LocationInfo
		{
			get
			{
				return _LocationInfo;
			}
			set
			{
				SetProperty(ref _LocationInfo, value, "LocationInfo");
			}
		}
		
		private int? _Model;
		public int? Model
		{
			get
			{
				return _Model;
			}
			set
			{
				SetProperty(ref _Model, value, "Model");
			}
		}
		
		private string _Name;
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				SetProperty(ref _Name, value, "Name");
			}
		}
		
		private int? _VehicleType;
		public int? VehicleType
		{
			get
			{
				return _VehicleType;
			}
			set
			{
				SetProperty(ref _VehicleType, value, "VehicleType");
			}
		}
		#endregion Public Properties
	}
}
