/*
 * Template sync request that names a task and a template by int ids, and a form by three nullable
 * long ids.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Sync.Request;
using System;

namespace MOT.Communication.Datatypes.Form.Sync
{
	public class MFormTplSyncRequestObj : MSyncRequestObject
	{
		private int _EntityTemplReportTemplId;
		/// <summary>
		/// Declared as Nullable&lt;long&gt;, which is the same type as the long? the properties
		/// expose, so no conversion happens between field and property.
		/// </summary>
		private Nullable<long> _FormFinalVersionId;
		private Nullable<long> _FormId;
		private Nullable<long> _FormVersionId;
		/// <summary>
		/// An int, unlike the long form ids, so values above int.MaxValue cannot be carried.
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

		public long? FormFinalVersionId
		{
			get
			{
				return _FormFinalVersionId;
			}
			set
			{
				SetProperty(ref _FormFinalVersionId, value, "FormFinalVersionId");
			}
		}

		public long? FormId
		{
			get
			{
				return _FormId;
			}
			set
			{
				SetProperty(ref _FormId, value, "FormId");
			}
		}

		public long? FormVersionId
		{
			get
			{
				return _FormVersionId;
			}
			set
			{
				SetProperty(ref _FormVersionId, value, "FormVersionId");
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
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.sync.MFormTplSyncRequestObj";
		}
	}
}
