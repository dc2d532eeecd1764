/*
 * Shared helpers for the task screens. SubstitutionsResultViewModel lets derived view models
 * announce a confirmed substitute material, with SubstitutionResultEventArgs carrying the choice.
 * TaskStatusExtensions converts statuses to and from int, tests for final statuses or membership
 * in a set, and gives translated display text. TaskUtils picks the report templates for a status
 * change, adjusting them by a decision kept in TempEntityStorage, and builds a sorted list of a
 * task's locations, each with a flag saying whether its work is closed. TaskAttachments holds
 * bindable attachment and material report collections for one task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Report;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using MOT.ViewModel.Task.Package;
using MOT.Communication.Datatypes.Decision;
using MOT.Managers;
using MOT.Bl.TaskFSM;
using EvviRel.AppBase.X;
using EvviRel.AppBase.WeakEvents;

namespace MOT.ViewModel
{
    /// <summary>
    /// Event data for SubstitutionConfirmed; SelectedMaterial is a public field left null by the
    /// constructor, so whoever raises the event must set it first.
    /// </summary>
    public class SubstitutionResultEventArgs : EventArgs
    {
        public SubstitutionResultEventArgs() { }
        public MaterialMaster SelectedMaterial;
    }

    /// <summary>
    /// Base for view models that end with a material choice; subscribers are kept in the
    /// SmartWeakEvent instance rather than a plain delegate field, and derived classes raise the
    /// event through _onSubstitutionConfirmed.
    /// </summary>
    public abstract class SubstitutionsResultViewModel : XViewModel
    {
        public event EventHandler<SubstitutionResultEventArgs> SubstitutionConfirmed
        {
            add { _onSubstitutionConfirmed.Add(value); }
            remove { _onSubstitutionConfirmed.Remove(value); }
        }
        protected readonly SmartWeakEvent<SubstitutionResultEventArgs> _onSubstitutionConfirmed = new SmartWeakEvent<SubstitutionResultEventArgs>();
    }

    public static class TaskStatusExtensions
    {
        /// <summary>
        /// Plain enum cast, so the number is whatever backs the member in TaskStatus.
        /// </summary>
        public static int ToInt(this TaskStatus ts)
        {
            return (int)ts;
        }

        /// <summary>
        /// Unchecked cast: any int is accepted, and a number with no matching member gives a
        /// TaskStatus value that none of the cases below will match.
        /// </summary>
        public static TaskStatus ToTaskStatus(this int i)
        {
            return (TaskStatus)i;
        }

        /// <summary>
        /// The receiver ts is not read; the result depends only on value.
        /// </summary>
        public static TaskStatus FromInt(this TaskStatus ts, int value)
        {
            return (TaskStatus)value;
        }

        /// <summary>
        /// Only Closed, Rejected and OnHold count as final here; Completed, Canceled and Aborted
        /// all return false.
        /// </summary>
        public static bool IsFinal(this TaskStatus ts)
        {
            switch (ts)
            {
                case TaskStatus.Closed:
                case TaskStatus.Rejected:
                case TaskStatus.OnHold:
                return true;
            }

            return false;
        }

        /// <summary>
        /// Membership test over the params array; a null array or an empty call returns false, and
        /// Closed.In(Rejected, Closed) returns true on the second candidate.
        /// </summary>
        public static bool In(this TaskStatus ts, params TaskStatus[] set)
        {
            if (set == null) return false;
            foreach (TaskStatus candidate in set)
            {
                if (candidate == ts) return true;
            }
            return false;
        }

        /// <summary>
        /// Each listed status is translated with key "TaskStatus_" plus its name, with the English
        /// name as the fallback text passed to MApplication.Translate.
        /// </summary>
        public static string AsString(this TaskStatus ts)
        {
            switch (ts)
            {
                case TaskStatus.Acknowledged:
                    return MApplication.Translate("TaskStatus_Acknowledged","Acknowledged");
                case TaskStatus.Aborted:
                    return MApplication.Translate("TaskStatus_Aborted", "Aborted");
                case TaskStatus.Accepted:
                    return MApplication.Translate("TaskStatus_Accepted", "Accepted");
                case TaskStatus.Any:
                    return MApplication.Translate("TaskStatus_Any", "Any");
                case TaskStatus.Assigned:
                    return MApplication.Translate("TaskStatus_Assigned", "Assigned");
                case TaskStatus.Canceled:
                    return MApplication.Translate("TaskStatus_Canceled", "Canceled");
                case TaskStatus.Clean:
                    return MApplication.Translate("TaskStatus_Clean", "Clean");
                case TaskStatus.Closed:
                    return MApplication.Translate("TaskStatus_Closed", "Closed");
                case TaskStatus.Completed:
                    return MApplication.Translate("TaskStatus_Completed", "Completed");
                case TaskStatus.CustomerPending:
                    return MApplication.Translate("TaskStatus_CustomerPending", "CustomerPending");
                case TaskStatus.InWork:
                    return MApplication.Translate("TaskStatus_InWork", "InWork");
                case TaskStatus.New:
                    return MApplication.Translate("TaskStatus_New", "New");
                case TaskStatus.OnHold:
                    return MApplication.Translate("TaskStatus_OnHold", "OnHold");
                case TaskStatus.Parked:
                    return MApplication.Translate("TaskStatus_Parked", "Parked");
                case TaskStatus.Pull:
                    return MApplication.Translate("TaskStatus_Pull", "Pull");
                case TaskStatus.Ready:
                    return MApplication.Translate("TaskStatus_Ready", "Ready");
                case TaskStatus.ReadyToClean:
                    return MApplication.Translate("TaskStatus_ReadyToClean", "ReadyToClean");
                case TaskStatus.Rejected:
                    return MApplication.Translate("TaskStatus_Rejected", "Rejected");
                case TaskStatus.Restored:
                    return MApplication.Translate("TaskStatus_Restored", "Restored");
                case TaskStatus.TripStarted:
                    return MApplication.Translate("TaskStatus_TripStarted", "TripStarted");
                case TaskStatus.Undefined:
                    return MApplication.Translate("TaskStatus_Undefined", "Undefined");
                case TaskStatus.Waiting:
                    return MApplication.Translate("TaskStatus_Waiting", "Waiting");
            }

            // Reached only for values without a case above; Enum.GetName returns null when the
            // number has no member, so callers may get null.
            return Enum.GetName(typeof(TaskStatus), ts);
        }
    }

	public class TaskUtils
	{
        /// <summary>
        /// Thin pass-through to ReportManager; a null filter is handed on unchanged.
        /// </summary>
        public static List<MReportTemplate> GetReportsForStatusTransition(MTask t, TaskStatus source, TaskStatus destination,HashSet<int> filter=null)
        {
            return ReportManager.GetReportsForStatusTransition(t, source, destination,filter);
        }

        /// <summary>
        /// Asks the report manager for the common reports of context.Task, always with
        /// TaskStatus.Closed as the status and the trigger event of context.CurrentTransition;
        /// destination and filter are not read by this body. Returns null when GetCommonReports
        /// returns null, otherwise the template of each entry.
        /// </summary>
        public static List<MReportTemplate> GetPacketReportsForStatusTransition(TaskFsmContext context, TaskStatus destination,HashSet<int> filter=null)
        {
            var reports=MLApplication.MLInstance.ReportManager.GetCommonReports(context.Task,TaskStatusExtensions.ToInt(TaskStatus.Closed),context.CurrentTransition.TriggerEvent);
            return reports?.Select(it => it.TaskReportTemplate).ToList();
        }

        /// <summary>
        /// The task itself is always first; for a father with two children the list holds three
        /// tasks, for any other task just one.
        /// </summary>
        public static List<MTask> CurrentAndChildren(MTask t)
        {
            var result = new List<MTask> {t};

            if (t.IsFather)
            {
                result.AddRange(t.Children);
            }

            return result;
        }

        /// <summary>
        /// Builds one LocationInfo per location key so each location appears once, then sorts them.
        /// A father task is handled child by child, and its own positions and location are not
        /// read; any other task is handled directly.
        /// </summary>
        public static List<LocationInfo> TaskLocations(MTask mt)
        {
            Dictionary<string, LocationInfo> values = new Dictionary<string, LocationInfo>();

            if (mt.IsFather && mt.Children != null)
            {
                foreach (var child in mt.Children)
                {
                    TaskLocations(child, values);
                    // After the child's positions are merged, its execution location is added as
                    // well when its task type turns on USE_TASK_EXECUTION_LOCATION (default false)
                    // and no entry with that location name exists yet.
                    if (child.ExecutionLocation!=null && child.TaskType.IsParameterTrue("USE_TASK_EXECUTION_LOCATION", false))
                    {
                        if (!values.Keys.Contains(child.ExecutionLocation.LocationName))
                        {
                            MTaskPosExecution mTaskPosExecution = new MTaskPosExecution
                            {
                                LocationName = MTaskPosExecution.CalculateLocationKey(child.ExecutionLocation),
                                LocationLabel = child.ExecutionLocation?.LocationName,
                                City = child.ExecutionLocation.CustomerInformation.City,
                                Street = child.ExecutionLocation.CustomerInformation.Street,
                                ZipCode = child.ExecutionLocation.CustomerInformation.Zipcode,
                                LocNr = child.ExecutionLocation.CustomerInformation.HouseNr,
                                LocNr2 = child.ExecutionLocation.CustomerInformation.HouseNrInternal,
                                Description = child.ExecutionLocation.Description
                            };

                            LocationInfo l = new LocationInfo()
                            {
                                Location = mTaskPosExecution,
                                Completed = child.Positions == null || !child.Positions.Any() || child.Positions.Count(x => x.State != MTaskPositionStateConstants.CLOSED) == 0,
                            };

                            values.Add(child.ExecutionLocation.LocationName, l);
                        }
                    }
                }
            }

            else
                TaskLocations(mt, values);

            // Sorting is on Location.LocationName, the computed key, not on the dictionary key,
            // using the culture-aware string comparison of CompareTo.
            List<LocationInfo> result = values.Values.ToList();

            result.Sort(delegate(LocationInfo x, LocationInfo y)
            {
                return x.Location.LocationName.CompareTo(y.Location.LocationName);
            });

            return result;
        }

        /// <summary>
        /// Merges one task's locations into values. A task without positions contributes only its
        /// execution location, marked completed, and nothing at all if that location is null.
        /// Otherwise every position is grouped under its own TaskPosExecution name, or under the
        /// key computed from the task's execution location when it has none.
        /// </summary>
        private static void TaskLocations(MTask t, Dictionary<string, LocationInfo> values)
        {
            if (t.Positions == null || !t.Positions.Any())
            {
                if (t.ExecutionLocation != null)
                {
                    if(t.ExecutionLocation!=null && !values.Keys.Contains(t.ExecutionLocation.LocationName))
                    {
                        MTaskPosExecution mTaskPosExecution = new MTaskPosExecution
                        {
                            LocationName = MTaskPosExecution.CalculateLocationKey(t.ExecutionLocation),
                            LocationLabel = t.ExecutionLocation?.LocationName,

                            City = t.ExecutionLocation.CustomerInformation.City,
                            Street = t.ExecutionLocation.CustomerInformation.Street,
                            ZipCode = t.ExecutionLocation.CustomerInformation.Zipcode,
                            LocNr = t.ExecutionLocation.CustomerInformation.HouseNr,
                            LocNr2 = t.ExecutionLocation.CustomerInformation.HouseNrInternal,
                        };

                        // Marked completed because there is no open position to wait for.
                        values.Add(t.ExecutionLocation.LocationName, new LocationInfo { Completed = true, Location = mTaskPosExecution });
                    }
                }

                return;
            }

            foreach (MTaskPosition p in t.Positions ?? Enumerable.Empty<MTaskPosition>())
            {
                LocationInfo lI;

                if (p.TaskPosExecution != null)
                {
                    if (!values.TryGetValue(p.TaskPosExecution.LocationName, out lI))
                    {
                        // The first position seen at a location sets the flag from its own state.
                        values.Add(p.TaskPosExecution.LocationName, new LocationInfo { Location = p.TaskPosExecution, Completed = p.State == MTaskPositionStateConstants.CLOSED });
                    }
                    else
                    {
                        // Later positions at the same location AND into the existing entry's flag:
                        // states CLOSED, CLOSED, open give true, true, then false, and the flag
                        // can never turn back to true.
                        lI.Completed &= p.State == MTaskPositionStateConstants.CLOSED;
                    }
                }
                else // Los position location => Task has ExecutionLocation not null with correct value.
                {
                    // Looked up by the computed key, so all position-less positions of this task
                    // share one entry.
                    if (!values.TryGetValue(MTaskPosExecution.CalculateLocationKey(t.ExecutionLocation), out lI))
                    {
                        MTaskPosExecution mTaskPosExecution = new MTaskPosExecution
                        {
                            LocationName = MTaskPosExecution.CalculateLocationKey(t.ExecutionLocation),
                            LocationLabel = t.ExecutionLocation?.LocationName,

                            City = t.ExecutionLocation?.CustomerInformation.City,
                            Street = t.ExecutionLocation?.CustomerInformation.Street,
                            ZipCode = t.ExecutionLocation?.CustomerInformation.Zipcode,
                            LocNr = t.ExecutionLocation?.CustomerInformation.HouseNr,
                            LocNr2 = t.ExecutionLocation.CustomerInformation.HouseNrInternal,
                            Description= t.ExecutionLocation?.Description,
                        };
 
                        
                        values.Add(mTaskPosExecution.LocationName, new LocationInfo { Location = mTaskPosExecution, Completed = p.State == MTaskPositionStateConstants.CLOSED });
                    }
                    else
                    {
                        lI.Completed &= p.State == MTaskPositionStateConstants.CLOSED;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the templates for moving the task from its current status to destinationStatus,
        /// optionally limited to the given report types, with duplicates in the array collapsing in
        /// the HashSet. When the task has a decision node and a decision was stored, the result is
        /// adjusted to that decision.
        /// </summary>
        public static List<MReportTemplate> GetTaskReports(MTask task, TaskStatus destinationStatus, int[] reportTypeFilter = null)
        {
            HashSet<int> filter = null;
            if (reportTypeFilter != null)
            {
                filter = new HashSet<int>(reportTypeFilter);
            }

            List<MReportTemplate> reportsTypesToShow = GetReportsForStatusTransition(task,(TaskStatus) task.Status, destinationStatus,filter);

            // The chosen decision is read from temporary storage under "TaskDecisionsNode"; when
            // nothing is stored the unadjusted list is returned.
            var decisionTaken = TempEntityStorage.Get<int?>("TaskDecisionsNode");

            if (task?.DecisionNode != null && decisionTaken.HasValue)
            {
                var toVisible = reportsTypesToShow.Clone();

                // The decision is matched by its NextNodeId equal to the stored value; no match
                // leaves d null and falls through to the mandatory-only branch.
                MDecision d = task.DecisionNode?.Decisions?.FirstOrDefault(dec => dec.NextNodeId == decisionTaken.GetValueOrDefault());

                // With reports listed on the decision, every template is kept and takes Mandatory
                // from the first decision report of the same ReportType; templates without a match
                // keep their own flag. Example: A (optional) and B (mandatory) with a decision
                // listing A as mandatory gives both, A now mandatory.
                if (d?.Reports != null && d.Reports.Any())
                {
                    var reports = new List<MReportTemplate>();
                    foreach (var taskReport in toVisible)
                    {
                        var dReport = d.Reports.FirstOrDefault(r => r.ReportType == taskReport.ReportType);
                        if (dReport != null)
                        {
                            taskReport.Mandatory = dReport.Mandatory;
                        }
                        reports.Add(taskReport);
                    }
                    // The list ends up holding the same templates in the same order, now with the
                    // updated flags.
                    toVisible.Clear();
                    toVisible.AddRange(reports);
                }
                else
                {
                    // Without decision reports only mandatory templates stay: in the example above
                    // just B would be returned.
                    toVisible.RemoveAll(r => !r.Mandatory);
                }

                return toVisible;
            }

            return reportsTypesToShow;
        }
    }

    /// <summary>
    /// Bindable holder for a task's attachments; both collections start empty, and replacing a
    /// whole collection goes through SetProperty, while TaskDescription is a plain auto-property
    /// that calls nothing on change.
    /// </summary>
    public class TaskAttachments : BindableBase
    {
        public TaskAttachments() { }

        private ObservableRangeCollection<MAttachment> _attachments = new ObservableRangeCollection<MAttachment>();
        private ObservableRangeCollection<MAttachment> _MaterialReports = new ObservableRangeCollection<MAttachment>();
        public string TaskDescription { get; set; }

        public ObservableRangeCollection<MAttachment> Attachments
        {
            get { return _attachments; }
            set { SetProperty(ref _attachments, value); }
        }
        public ObservableRangeCollection<MAttachment> MaterialReports
        {
            get { return _MaterialReports; }
            set { SetProperty(ref _MaterialReports, value); }
        }
    }
}
