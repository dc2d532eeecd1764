/*
 * Sync request for one form instance, extending MSyncRequestObject with the form instance and a
 * localizations flag.
 */
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Sync.Request;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFormSyncRequestObj : MSyncRequestObject
	{
		private MFormIns _FormIns;
		/// <summary>
		/// A plain flag asking for all localizations; it reads false when never set.
		/// </summary>
		private bool _NeedsAllLocalizations;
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

		public bool NeedsAllLocalizations
		{
			get
			{
				return _NeedsAllLocalizations;
			}
			set
			{
				SetProperty(ref _NeedsAllLocalizations, value, "NeedsAllLocalizations");
			}
		}

		/// <summary>
		/// Overrides the base name so that each subclass level reports its own Java class.
		/// </summary>
		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFormSyncRequestObj";
		}
	}
}
