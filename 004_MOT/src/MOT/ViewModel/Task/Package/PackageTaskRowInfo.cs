/*
 * Builds one display row for a task at a given location. Build copies identifiers and names from
 * the task, decides whether the task is complete at that location, and then picks a background
 * color from the task's status and its parent's. Build sets Completed before calling
 * GetTaskRowColor, because the color branches on that property.
 */
using System;
using System.Linq;

using MTask = MOT.Communication.Datatypes.Task.MTask;
using EvviRel.AppBase.Model;

namespace MOT.ViewModel.Task.Package
{
    public class PackageTaskRowInfo : BindableBase
    {
        /// <summary>
        /// Set only by Build.
        /// </summary>
        public int TaskId { get; private set; }
        public string TaskTypeName { get; set; }
        public string TaskGroupName { get; set; }
        public string ExternalId1 { get; set; }
        public string LocationName { get; set; }

        private bool _Completed = false;
        public bool Completed { get { return _Completed; } set { SetProperty(ref _Completed, value); } }

        private string _Color;
        public string Color { get { return _Color; } set { SetProperty(ref _Color, value); } }

        /// <summary>
        /// The parameter shadows the property of the same name, so the assignment below stores the
        /// argument. The same instance is returned, so a row can be created and filled in one
        /// expression.
        /// </summary>
        public virtual PackageTaskRowInfo Build(MTask task, string LocationName)
        {
            this.TaskId = task.Id;
            this.TaskTypeName = task.TaskType.Name;
            this.TaskGroupName = task.TaskType.GroupName;
            this.ExternalId1 = task.ExternalId1;
            this.LocationName = LocationName;
            this.Completed = IsTaskCompletedAtLocation(task, LocationName);
            this.Color = GetTaskRowColor(task);

            return this;
        }

        /// <summary>
        /// Counts the positions at this location that are in the withdrawn or delivered state and
        /// reports completion when there are none. A task with no position list counts as complete.
        /// A position without execution data belongs to the task's execution location. A position
        /// with execution data is compared with the LocationName property, which Build sets to the
        /// same value just before this call.
        /// </summary>
        public virtual bool IsTaskCompletedAtLocation(MTask task, string location)
        {
            if
            (
                true
                // No position at the location has a state of Withdrawn(10) or Delivered(0)
               && (task.Positions == null ? 0 : task.Positions.Count
                (
                    x =>
                    {
                        return 
                        (
                          (
                            x.TaskPosExecution == null 
                            && task.ExecutionLocation.LocationName == location
                            ||
                            x.TaskPosExecution != null
                            && x.TaskPosExecution.LocationName == LocationName
                          )
                        &&
                          (
                            x.State == Communication.Datatypes.Task.TaskPosition.WITHDRAWN
                         || x.State == Communication.Datatypes.Task.TaskPosition.DELIVERED
                          )
                        );
                    }
                )) == 0
            )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks run in order and the first match wins: grey, then yellow, then a choice driven by
        /// Completed. A completed row gets one color when no position on the whole task is
        /// withdrawn or delivered while the task is in work or restored, another for a Completed
        /// status, and green otherwise. For example, an in-work task that still has delivered
        /// positions elsewhere falls through to green.
        /// </summary>
        public virtual string GetTaskRowColor(MTask t)
        {
            // Grey
            if (t.IsChild && t.Father != null)
            {
                if(!t.Father.Status.ToTaskStatus().In(TaskStatus.InWork,
                                                    TaskStatus.Restored)
                    && t.Father.Status.ToTaskStatus() != TaskStatus.Completed)
                {
                    // The parent's status is checked only when the task is a child and Father is
                    // present.
                    return "#E0E0E0";
                }
            }
            // Yellow
            if (t.Status.ToTaskStatus() == TaskStatus.Closed)
            {
                return "#EAEA00";
            }
            // Task is completed
            if (this.Completed == true)
            {
                if((t.Positions == null ? 0
                    : t.Positions.Count(x => x.State == Communication.Datatypes.Task.TaskPosition.WITHDRAWN
                                        || x.State == Communication.Datatypes.Task.TaskPosition.DELIVERED)) == 0
                    && t.Status.ToTaskStatus().In(TaskStatus.InWork,
                                                    TaskStatus.Restored))
                {
                    return "#A7DDA7";
                }
                else if(t.Status == TaskStatus.Completed.ToInt())
                {
                    return "#FFFF9F";
                }
                // Green
                else
                {
                    return "#C7FFC7";
                }
            }
            // Red
            else
            {
                // Any row not completed at its location is red, whatever the task's other states.
                return "#FFC7C7";
            }
        }
    }
}
