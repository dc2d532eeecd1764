/*
 * Result of a batch store, holding a list of MStoreFormDataResponse entries. The list is replaced
 * as a whole through Results and SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form.Store;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MFormStoreResult : BindableBase, IBean
	{
		private List<MStoreFormDataResponse> _Results;
		public List<MStoreFormDataResponse> Results
		{
			get
			{
				return _Results;
			}
			set
			{
				SetProperty(ref _Results, value, "Results");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MFormStoreResult";
		}
	}
}
