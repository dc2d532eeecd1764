/*
 * Base of the typed field values; it holds no value itself, only a Java class name that subclasses
 * override.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldValue : BindableBase, IBean
	{
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldValue";
		}
	}
}
