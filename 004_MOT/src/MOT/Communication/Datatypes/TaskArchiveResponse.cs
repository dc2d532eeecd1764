/*
 * Wraps a list of TaskArchiveEntry objects; only assigning a new list goes through SetProperty,
 * while adding to or removing from the current list bypasses the setter.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    public class TaskArchiveResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.TaskArchiveResponse";
        }

        /// <summary>
        /// Null until a list is assigned.
        /// </summary>
        private List<TaskArchiveEntry> _TaskArchiveMonthEntries;
        public List<TaskArchiveEntry> TaskArchiveMonthEntries
        {
            get => _TaskArchiveMonthEntries;
            set => SetProperty(ref _TaskArchiveMonthEntries, value, "TaskArchiveMonthEntries");
        }


	}
}
