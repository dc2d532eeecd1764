/*
 * Decides whether a resource may start or end a trip home for a task. It checks a table of allowed
 * status changes, a user grant, the task's home travel times, the resource's status and trip
 * status, and mandatory reports. StartTripToHomeEnabled builds on StartTripToHomeAllowed, which
 * runs SkipConditions and then TripToHomeAllowed. The table is empty until DefaultInit runs, so no
 * home trip is allowed before that call.
 */
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Model
{
    public class ResourceTripStatusHepler
    {
        /// <summary>
        /// A shared instance that any caller may set or replace.
        /// </summary>
        public static ResourceTripStatusHepler Instance { get; set; }
        /// <summary>
        /// Pairs of (current task status, target status) for which a home trip may start. Calling
        /// DefaultInit twice adds duplicate pairs, which does not change any lookup result.
        /// </summary>
        List<Tuple<TaskStatus, TaskStatus>> allowedMappings = new List<Tuple<TaskStatus, TaskStatus>>();

        public ResourceTripStatusHepler()
        {
        }

        public void DefaultInit()
        {
            allowedMappings.Add(new Tuple<TaskStatus, TaskStatus>(TaskStatus.TripStarted, TaskStatus.OnHold));
            allowedMappings.Add(new Tuple<TaskStatus, TaskStatus>(TaskStatus.InWork, TaskStatus.OnHold));
            allowedMappings.Add(new Tuple<TaskStatus, TaskStatus>(TaskStatus.Restored, TaskStatus.OnHold));
            allowedMappings.Add(new Tuple<TaskStatus, TaskStatus>(TaskStatus.Completed, TaskStatus.Closed));
        }

        /// <summary>
        /// Returns false for a task that already is, or has timed, a home trip.
        /// </summary>
        protected bool TripToHomeAllowed(MTask t, TaskStatus dst)
        {
            // Prekontroluji, zda se vubec muze jednat o home trip, protoze je to na serveru slozitejsi...
            if (t.TimeInfo.HomeTrip || t.TimeInfo.HomeTravelTime != 0 || t.TimeInfo.EditedHomeTravelTime != 0)
            {
                return false;
            }

            // Musi byt povoleny tripy
            if (!MLApplication.MLInstance.UserGrants.CanTRIP_TO_HOME_ENABLED(false))
            {
                return false;
            }

            // Kontrola datovych zavislosti
            if (allowedMappings.FirstOrDefault(x => (int)x.Item1 == t.Status && x.Item2 == dst) != null)
            {
                return true;
            }

            return false;
        }

        protected virtual bool SkipConditions(MTask t)
        {
            // A child task is skipped when its father has more than one active child.
            if (t.IsChild && t.Father != null)
            {
                if (t.Father?.GetActiveChildrenCount() > 1)
                {
                    return true;
                }
            }

            // Otherwise the task is skipped unless its type sets the HOME_BACK_TRAVEL_TIME
            // parameter to true.
            return !t.TaskType.IsParameterTrue("HOME_BACK_TRAVEL_TIME");
        }

        public bool StartTripToHomeAllowed(MTask t, TaskStatus dst)
        {
            if (SkipConditions(t))
            {
                return false;
            }

            bool allowed = TripToHomeAllowed(t, dst);
            
            MTask atask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            bool trip_condition = false;
            // An active task with the resource OutOfTask is enough. With no active task, OutOfTask
            // fails and only Dispatched or Transited pass.
            if (atask != null && MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.OutOfTask)
            {
                trip_condition = true;
            }
            else
            {
                trip_condition = MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.Dispatched || MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.Transited;
            }
             
            // A new trip needs the resource to have no trip in progress.
            return allowed && trip_condition
                && MLApplication.MLInstance.ResourceModel.TripStatus == (int)ResourceTripStatusEnum.None 
                && (t.TimeInfo.HomeTravelTime == 0 && t.TimeInfo.EditedHomeTravelTime == 0);
        }

        public bool StartTripToHomeEnabled(MTask t, TaskStatus dst)
        {
            if (!StartTripToHomeAllowed(t, dst))
            {
                return false;
            }

            // Reports that belong to the change from the task's current status to dst. If there
            // are none, the method returns true.
            System.Collections.Generic.List<MReportTemplate> templates = TaskUtils.GetReportsForStatusTransition(t, (TaskStatus)t.Status, dst);

            foreach (MReportTemplate templ in templates)
            {
                // Optional templates are ignored. A mandatory one needs at least one matching
                // report, and every matching report must be fulfilled.
                if (templ.Mandatory)
                {
                    System.Collections.Generic.List<MTaskReport> reports = MLApplication.MLInstance.ReportManager.FindAll(taskId: t.Id, reportType: templ.ReportType, EntityTemplReportTemplId: templ.EntityTemplReportTemplId, sourceState: t.Status, destinationState: dst.ToInt(), taskAllocId: t.TaskAllocId);
                    if (reports == null || !reports.Any())
                    {
                        return false;
                    }

                    foreach (MTaskReport report in reports)
                    {
                        if (report.Status != (int)MTaskReport.ReportStatus.Fullfilled)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Does not use t or dst. It needs the same resource status rule as starting, and the trip
        /// status must be Back.
        /// </summary>
        public bool EndTripToHomeAllowed(MTask t, TaskStatus dst)
        {
            MTask atask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
            bool trip_condition = false;
            if (atask != null && MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.OutOfTask)
            {
                trip_condition = true;
            }
            else
            {
                trip_condition = MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.Dispatched
                    || MLApplication.MLInstance.ResourceModel.Status == ResourceStatus.Transited;
            }

            return trip_condition && MLApplication.MLInstance.ResourceModel.TripStatus == (int)ResourceTripStatusEnum.Back;
        }
    }
}
