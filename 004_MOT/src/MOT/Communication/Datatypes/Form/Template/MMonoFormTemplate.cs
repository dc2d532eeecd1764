/*
 * Template made of a list of MPropertyField entries, each tying a binder string to a property
 * string under a numeric id.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form.Template
{
	public class MMonoFormTemplate : BindableBase, IBean
	{
		/// <summary>
		/// Null until set; the list is replaced as a whole and is not created here.
		/// </summary>
		private List<MPropertyField> _PropertyFields;
		public List<MPropertyField> PropertyFields
		{
			get
			{
				return _PropertyFields;
			}
			set
			{
				SetProperty(ref _PropertyFields, value, "PropertyFields");
			}
		}

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.template.MMonoFormTemplate";
		}
	}
}
