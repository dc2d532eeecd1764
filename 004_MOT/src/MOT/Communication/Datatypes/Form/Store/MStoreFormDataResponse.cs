using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form.Store
{
	/// <summary>
	/// Server result of storing one form.
	/// </summary>
	public class MStoreFormDataResponse : BindableBase, IBean
	{
		private string _DataVersion;
		private MFormIns _FormIns;
		/// <summary>
		/// Nullable int, so null means no object id came back.
		/// </summary>
		private int? _ObjectId;
		private List<MStoreFormDataFieldResponse> _Fields;
		private List<MStoreFormDataTableResponse> _Tables;
		/// <summary>
		/// Version string returned by the server for the stored data.
		/// </summary>
		public string DataVersion
		{
			get
			{
				return _DataVersion;
			}
			set
			{
				SetProperty(ref _DataVersion, value, "DataVersion");
			}
		}

		public MFormIns FormIns
		{
			get
			{
				return _FormIns;
			}
			set
			{
				SetProperty(ref _FormIns, value, "FormIns");
			}
		}

		public int? ObjectId
		{
			get
			{
				return _ObjectId;
			}
			set
			{
				SetProperty(ref _ObjectId, value, "ObjectId");
			}
		}

		/// <summary>
		/// Stored values of the form's fields, matched to the fields by name.
		/// </summary>
		public List<MStoreFormDataFieldResponse> Fields
		{
			get
			{
				return _Fields;
			}
			set
			{
				SetProperty(ref _Fields, value, "Fields");
			}
		}

		/// <summary>
		/// Stored values of the form's tables, matched to the tables by name.
		/// </summary>
		public List<MStoreFormDataTableResponse> Tables
		{
			get
			{
				return _Tables;
			}
			set
			{
				SetProperty(ref _Tables, value, "Tables");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MStoreFormDataResponse";
		}
	}
}
