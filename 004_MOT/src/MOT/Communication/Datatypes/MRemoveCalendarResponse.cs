using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// The server's answer to the removal of a calendar entry; the app only waits for it.
    /// </summary>
    public class MRemoveCalendarResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MRemoveCalendarResponse";
        }
    }
}
