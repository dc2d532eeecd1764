/*
 * Form base context with no data of its own; it only reports a fixed Java entity class name
 * through an overridable method.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form.Ctx
{
	public class MFormBaseContext : BindableBase, IBean
	{
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.ctx.MFormBaseContext";
		}
	}
}
