/*
 * Named string constants for the kinds of form, from task nodes and resources to incidents,
 * reports, services and projects; the class itself carries no state.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
	public class MFormType : BindableBase, IBean
	{
		public const string TASKNODE = "TaskNode";

		public const string RESOURCE = "Resource";

		public const string EXTERNALRESOURCE = "ExternalResource";

		public const string TECHRESOURCE = "TechResource";

		public const string SUPPLIER = "Supplier";

		public const string COMMDEVICE = "CommDevice";

		public const string DIVISION = "Division";

		public const string TASKSTATUS = "TaskStatus";

		/// <summary>
		/// The constant name is shorter than its value, so code that compares stored strings must
		/// use the full value.
		/// </summary>
		public const string RESEQUIP = "ResourceEquipment";

		public const string INCIDENT = "Incident";

		public const string TASK = "Task";

		public const string REPORT = "Report";

		public const string SERVICE = "Service";

		public const string PROJECT = "Project";

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormType";
		}
	}
}
