/*
 * Store request for one form instance. It carries plain field values, per-table data, a data
 * version string, Submit and ForceSubmit flags, and a NewFormContext.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MStoreFormDataRequest : BindableBase, IBean
	{
		/// <summary>
		/// Plain field values, each an MFormFieldData with a name, a validity flag and a typed
		/// value.
		/// </summary>
		private List<MFormFieldData> _Data;
		private string _DataVersion;
		/// <summary>
		/// Independent of Submit; both are plain booleans, and this class has no rule linking them.
		/// </summary>
		private bool _ForceSubmit;
		private MFormIns _FormIns;
		/// <summary>
		/// Holds the version id and context object ids described in MNewFormContext.
		/// </summary>
		private MNewFormContext _NewFormContext;
		private bool _Submit;
		/// <summary>
		/// One MFormTableData per table, each with rows to save and row ids to delete.
		/// </summary>
		private List<MFormTableData> _TableData;
		public List<MFormFieldData> Data
		{
			get
			{
				return _Data;
			}
			set
			{
				SetProperty(ref _Data, value, "Data");
			}
		}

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

		public bool ForceSubmit
		{
			get
			{
				return _ForceSubmit;
			}
			set
			{
				SetProperty(ref _ForceSubmit, value, "ForceSubmit");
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

		public MNewFormContext NewFormContext
		{
			get
			{
				return _NewFormContext;
			}
			set
			{
				SetProperty(ref _NewFormContext, value, "NewFormContext");
			}
		}

		public bool Submit
		{
			get
			{
				return _Submit;
			}
			set
			{
				SetProperty(ref _Submit, value, "Submit");
			}
		}

		public List<MFormTableData> TableData
		{
			get
			{
				return _TableData;
			}
			set
			{
				SetProperty(ref _TableData, value, "TableData");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MStoreFormDataRequest";
		}
	}
}
