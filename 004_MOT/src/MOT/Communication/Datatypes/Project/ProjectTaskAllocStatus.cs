/*
 * Statuses of a project task allocation, coded from 900 to 950 in steps of ten.
 */
using MOT.Managers;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Project
{
    public enum ProjectTaskAllocStatus
    {
        New = 900,
        Assigned = 910,
        Accepted = 920,
        InWork = 930,
        Closed = 940,
        Aborted = 950,
    }
}
