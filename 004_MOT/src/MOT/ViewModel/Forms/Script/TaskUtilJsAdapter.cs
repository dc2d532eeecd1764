/*
 * Gives form scripts read access to a task's times, dates, identifiers and contacts. The task is
 * the form context's object when that is an MTask, otherwise the application's active task, looked
 * up again on every call.
 */
namespace MOT.ViewModel.Forms.Script
{
    using MOT.Communication.Datatypes.Task;
    using System;
    using System.Linq;

    internal class TaskUtilJsAdapter : BaseJsAdapter
    {
        private MTask _task;

        public TaskUtilJsAdapter(FormContext ctx) : base(ctx)
        {
            // Null when the context object is not a task, in which case getTask falls back to the
            // active task.
            _task = ctx.Object as MTask;
        }

        public int getPreparationTimeMin()
        {            
            // Preparation and travel minutes are rounded to the nearest minute; the work-time
            // getters pass no rounding type.
            return getTask().TimeInfo.CurrentPreparationTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest);
        }

        public int getOnSiteAndRemoteWorkTimeMin()
        {
            return getTask().TimeInfo.CurrentOnSiteAndRemoteWorkTimeMin();
        }

        public int getOnSiteWorkTimeMin()
        {            
            return getTask().TimeInfo.CurrentOnSiteWorkTimeMin();
        }

        public int getRemoteWorkTimeMin()
        {
            return getTask().TimeInfo.CurrentRemoteWorkTimeMin();
        }

        public int getTravelTimeMin()
        {
            return getTask().TimeInfo.CurrentTravelTimeMin(MTaskTimeInfo.TimeRoundingType.Nearest);
        }

        public DateTime? getArrivalDateTime()
        {
            return getTask().TimeInfo.FirstWorkStart;
        }

        public DateTime? getCompletionDateTime()
        {
            // With no recorded work end yet, the current time is returned as the completion time.
            return getTask().TimeInfo.LastWorkEnd ?? DateTime.Now;
        }

        public string getTaskTypeName()
        {
            return getTask().TaskType.Name;
        }

        public int getTaskId()
        {
            return getTask().Id;
        }

        public string getTaskInternalKey()
        {
            return getTask().InternalId;
        }

        private MTask getTask()
        {
            return _task ?? MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
        }

        public string getTaskContactLastname(int contactType)
        {
            return this.getTaskContact(contactType)?.ContactInformation?.LastName;
        }
        public string getTaskContactFistname(int contactType)
        {
            return this.getTaskContact(contactType)?.ContactInformation?.FirstName;
        }
        public string getTaskContactCompanyname(int contactType)
        {
            return this.getTaskContact(contactType)?.ContactInformation?.Company;
        }
        private MTaskContact getTaskContact(int type)
        {         
            // First contact of the given type, or null when there is none, in which case the name
            // getters return null.
            return this.getTask().Contacts.FirstOrDefault(c => c.ContactType == type);
        }

    }
}
