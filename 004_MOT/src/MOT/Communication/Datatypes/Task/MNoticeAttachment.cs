/*
 * Subtype of MAttachment whose only change is the overridden entity class name string it reports.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MNoticeAttachment : MAttachment
    {

        public override String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MNoticeAttachment";
        }
    }

}
