/*
 * Batch store request: a list of forms together with a list of per-form MStoreFormDataRequest
 * entries.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MFormStoreRequest : BindableBase, IBean
	{
		private List<MForm> _Forms;
		/// <summary>
		/// Nothing in this class ties an entry in Requests to an entry in Forms; the two lists are
		/// set independently.
		/// </summary>
		private List<MStoreFormDataRequest> _Requests;
		public List<MForm> Forms
		{
			get
			{
				return _Forms;
			}
			set
			{
				SetProperty(ref _Forms, value, "Forms");
			}
		}

		public List<MStoreFormDataRequest> Requests
		{
			get
			{
				return _Requests;
			}
			set
			{
				SetProperty(ref _Requests, value, "Requests");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MFormStoreRequest";
		}
	}
}
