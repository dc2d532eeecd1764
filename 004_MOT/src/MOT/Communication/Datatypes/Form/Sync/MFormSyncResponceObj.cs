/*
 * Sync response for one form instance, extending MSyncObject with the form instance it carries.
 */
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Sync;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFormSyncResponceObj : MSyncObject
	{
		/// <summary>
		/// MFilledFormSyncResponceObj inherits this property unchanged.
		/// </summary>
		private MFormIns _FormIns;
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

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFormSyncResponceObj";
		}
	}
}
