/*
 * Defines the integer state codes for a task position: NONE 0, NEW 10, NOTDONE 20 and CLOSED 1000.
 * The codes are not contiguous, so they cannot serve as array indices or be stepped through by
 * incrementing.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskPositionStateConstants : BindableBase, IBean
    {

        public const int NONE=0;
        public const int NEW=10;
        public const int NOTDONE=20;
        public const int CLOSED=1000;

        
        
        
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskPositionStateConstants";
        }
    }
}
