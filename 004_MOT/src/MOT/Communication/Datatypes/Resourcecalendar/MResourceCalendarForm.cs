/*
 * Links three int ids, ConfigId, FormId and GenericReportFormTemplateId, in a bindable object that
 * reports a fixed class name through IBean.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
	public class MResourceCalendarForm : BindableBase, IBean
	{
		#region IBean Member

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarForm";
		}
		#endregion IBean Member

		#region Public properties

		/// <summary>
		/// All three ids are non-nullable ints and read 0 until set; the setters do not check that
		/// any id refers to an existing record.
		/// </summary>
		private int _ConfigId;
		public int ConfigId
		{
			get
			{
				return _ConfigId;
			}
			set
			{
				SetProperty(ref _ConfigId, value, "ConfigId");
			}
		}
		
		private int _FormId;
		public int FormId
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
		
		private int _GenericReportFormTemplateId;
		public int GenericReportFormTemplateId
		{
			get
			{
				return _GenericReportFormTemplateId;
			}
			set
			{
				SetProperty(ref _GenericReportFormTemplateId, value, "GenericReportFormTemplateId");
			}
		}
		#endregion Public Properties
	}
}
