/*
 * Adds task-work data to the resource agenda's batch load. It takes the grouping role ids from
 * QrTaskWorkNotSchedGroupingRoles and adds one QrTaskWork sub-request for the given time window to
 * the caller's multi-query request.
 */
using System;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Query;
using MOT.Query.Types;
using MOT.Sql.calendar;
using MOT.ViewModel.ResourceCalendar;

namespace LordaTia.ViewModel.ResourceCalendar
{
    public class EvveTraResourceAgendaViewModel : ResourceAgendaViewModel
    {
        public EvveTraResourceAgendaViewModel(bool suppressDataLoading = false) 
            : base(suppressDataLoading)
        {}

        protected override void LoadTaskWorks(DateTime startTime, DateTime endTime, MultipleQueryRequest mqr)
        {
            Set<int> taskWOrkGroupingRoleIdSet = QrTaskWorkNotSchedGroupingRoles();

            //QrTaskWork
            QueryRequest qrTaskWork =
                QrTaskWork.GetQueryRequest(startTime, endTime, taskWOrkGroupingRoleIdSet.toArray(), maxRec: 10000);
            // The request is only added to mqr here, not executed; maxRec caps it at 10000 rows.
            mqr.AddSubRequest<QrTaskWork>(qrTaskWork);

        }
    }
}
