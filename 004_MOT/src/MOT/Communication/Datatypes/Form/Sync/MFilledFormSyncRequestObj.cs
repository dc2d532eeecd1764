/*
 * Form sync request that adds nothing to MFormSyncRequestObj except its own Java class name.
 */
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFilledFormSyncRequestObj : MFormSyncRequestObj
	{
		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFilledFormSyncRequestObj";
		}
	}
}
