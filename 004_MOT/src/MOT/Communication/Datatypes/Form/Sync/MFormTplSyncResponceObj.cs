/*
 * Template sync response that echoes the task id and template id as ints; unlike the request, it
 * carries no form or version ids.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFormTplSyncResponceObj : MSyncObject
	{
		private int _EntityTemplReportTemplId;
		/// <summary>
		/// A non-nullable int, so it reads zero when never set.
		/// </summary>
		private int _TaskId;
		public int EntityTemplReportTemplId
		{
			get
			{
				return _EntityTemplReportTemplId;
			}
			set
			{
				SetProperty(ref _EntityTemplReportTemplId, value, "EntityTemplReportTemplId");
			}
		}

		public int TaskId
		{
			get
			{
				return _TaskId;
			}
			set
			{
				SetProperty(ref _TaskId, value, "TaskId");
			}
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFormTplSyncResponceObj";
		}
	}
}
