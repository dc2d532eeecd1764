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

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MStoreFormDataResponse";
		}
	}
}
