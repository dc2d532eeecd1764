/*
 * Context for creating a new form: a version id and a map of context object ids.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Store
{
	public class MNewFormContext : BindableBase, IBean
	{
		/// <summary>
		/// Keyed by string; values are nullable, so a key can be present without an id.
		/// </summary>
		private Dictionary<string, long?> _ContextObjectIds;
		private long _VersionId;
		public Dictionary<string, long?> ContextObjectIds
		{
			get
			{
				return _ContextObjectIds;
			}
			set
			{
				SetProperty(ref _ContextObjectIds, value, "ContextObjectIds");
			}
		}

		public long VersionId
		{
			get
			{
				return _VersionId;
			}
			set
			{
				SetProperty(ref _VersionId, value, "VersionId");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.store.MNewFormContext";
		}
	}
}
