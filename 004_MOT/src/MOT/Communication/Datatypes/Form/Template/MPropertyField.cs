/*
 * One template entry with a long id and two strings, Binder and Property, each stored through
 * SetProperty with its name given literally.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form.Template
{
	public class MPropertyField : BindableBase, IBean
	{
		private string _Binder;
		/// <summary>
		/// A non-nullable long, so an unset id reads as zero.
		/// </summary>
		private long _Id;
		private string _Property;
		public string Binder
		{
			get
			{
				return _Binder;
			}
			set
			{
				SetProperty(ref _Binder, value, "Binder");
			}
		}

		public long Id
		{
			get
			{
				return _Id;
			}
			set
			{
				SetProperty(ref _Id, value, "Id");
			}
		}

		public string Property
		{
			get
			{
				return _Property;
			}
			set
			{
				SetProperty(ref _Property, value, "Property");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.template.MPropertyField";
		}
	}
}
