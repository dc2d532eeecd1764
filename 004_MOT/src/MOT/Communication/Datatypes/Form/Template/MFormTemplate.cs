/*
 * Template wrapper holding a single MForm, stored through SetProperty, plus its Java class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form.Template
{
	public class MFormTemplate : BindableBase, IBean
	{
		/// <summary>
		/// Null until set; nothing in this class creates it.
		/// </summary>
		private MForm _Form;
		public MForm Form
		{
			get
			{
				return _Form;
			}
			set
			{
				SetProperty(ref _Form, value, "Form");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.template.MFormTemplate";
		}
	}
}
