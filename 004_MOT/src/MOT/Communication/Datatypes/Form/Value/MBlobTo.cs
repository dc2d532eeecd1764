/*
 * Transfer object for one binary attachment: its data and MIME type as strings, plus two
 * attachment references, generic and temporary. Each reference is given both as a string hid and
 * as a nullable long id.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MBlobTo : BindableBase, IBean
	{
		/// <summary>
		/// Held as a string, not a byte array, so binary content must already be encoded as text by
		/// whoever fills it.
		/// </summary>
		private string _Data;
		private string _GenericAttachHid;
		/// <summary>
		/// Nullable, so the id can be left unset while the hid is set, and the other way round.
		/// </summary>
		private long? _GenericAttachId;
		private string _Mime;
		private string _TempAttachHid;
		private long? _TempAttachId;
		public string Data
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

		public string GenericAttachHid
		{
			get
			{
				return _GenericAttachHid;
			}
			set
			{
				SetProperty(ref _GenericAttachHid, value, "GenericAttachHid");
			}
		}

		public long? GenericAttachId
		{
			get
			{
				return _GenericAttachId;
			}
			set
			{
				SetProperty(ref _GenericAttachId, value, "GenericAttachId");
			}
		}

		public string Mime
		{
			get
			{
				return _Mime;
			}
			set
			{
				SetProperty(ref _Mime, value, "Mime");
			}
		}

		public string TempAttachHid
		{
			get
			{
				return _TempAttachHid;
			}
			set
			{
				SetProperty(ref _TempAttachHid, value, "TempAttachHid");
			}
		}

		public long? TempAttachId
		{
			get
			{
				return _TempAttachId;
			}
			set
			{
				SetProperty(ref _TempAttachId, value, "TempAttachId");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MBlobTo";
		}
	}
}
