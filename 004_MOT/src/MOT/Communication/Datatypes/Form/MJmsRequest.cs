/*
 * Request carrying a JMS message class path and its parameters. The parameters are already
 * serialized into one JSON string rather than held as typed fields.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
	public class MJmsRequest : BindableBase, IBean
	{
		private string _JmsMessageClassPath;
		/// <summary>
		/// Kept as raw JSON text; this class neither builds nor parses it.
		/// </summary>
		private string _JsonJmsParameters;
		public string JmsMessageClassPath
		{
			get
			{
				return _JmsMessageClassPath;
			}
			set
			{
				SetProperty(ref _JmsMessageClassPath, value, "JmsMessageClassPath");
			}
		}

		public string JsonJmsParameters
		{
			get
			{
				return _JsonJmsParameters;
			}
			set
			{
				SetProperty(ref _JsonJmsParameters, value, "JsonJmsParameters");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MJmsRequest";
		}
	}
}
