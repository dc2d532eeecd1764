/*
 * Holds only the two table layout names, GRID and MASK, as string constants; instances carry
 * nothing beyond the Java class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Form
{
	public class MFormTableType : BindableBase, IBean
	{
		public const string GRID = "Grid";

		public const string MASK = "Mask";

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormTableType";
		}
	}
}
