/*
 * Response counterpart of MJmsRequest: one property holding the reply as a JSON string, which this
 * class does not parse.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
	public class MJmsResponse : BindableBase, IBean
	{
		private string _JsonJmsResponse;
		public string JsonJmsResponse
		{
			get
			{
				return _JsonJmsResponse;
			}
			set
			{
				SetProperty(ref _JsonJmsResponse, value, "JsonJmsResponse");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MJmsResponse";
		}
	}
}
