/*
 * Groups two workflow step relation type codes, generic (2) and person (10), and reports the Java
 * class name for this entity.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNetworkConstants: BindableBase, IBean 
    {		
			public const int WORKFLOW_STEP_REL_TYPE_GENERIC=2;
			public const int WORKFLOW_STEP_REL_TYPE_PERSON=10;

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNetworkConstants";
		}
    }
}
