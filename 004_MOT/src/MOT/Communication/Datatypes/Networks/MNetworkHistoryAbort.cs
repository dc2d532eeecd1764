/*
 * Extends a node history entry with an abort code, and overrides the Java class name so this
 * subtype is reported as its own entity.
 */
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
	public class MNetworkHistoryAbort: MNodeHistory
	{

		#region EvviRel variables

		private string _AbortCode;

		#endregion EvviRel variables

		#region EvviRel properties

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNetworkHistoryAbort";
		}

		public string AbortCode
		{
		   get { return _AbortCode; }
		   set { SetProperty(ref _AbortCode, value); }
		}

		#endregion EvviRel properties
	}
}
