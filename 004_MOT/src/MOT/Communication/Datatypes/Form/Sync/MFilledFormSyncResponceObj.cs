/*
 * Form sync response that adds nothing to MFormSyncResponceObj except its own Java class name.
 */
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFilledFormSyncResponceObj : MFormSyncResponceObj
	{
		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFilledFormSyncResponceObj";
		}
	}
}
