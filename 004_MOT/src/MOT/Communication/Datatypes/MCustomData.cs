using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// Base of the customer specific data that the server adds to an entity.
    /// </summary>
    public class MCustomData : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MCustomData";
        }
    }
}
