/*
 * An event sent to a task state machine: its name selects the transition, and its flags guide
 * dispatch and abort handling.
 */
using MOT.Communication.Datatypes;
using System;

namespace MOT.Bl.TaskFSM
{
    public class TaskFsmEvent
    {
        public bool ReportsConfirmed { get; set; }

        public MGeoPosition Position { get; set; }

        public bool UserConfirmed { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Name { get; set; }

        public bool ExecuteInBG { get; set; }

        public bool Aborted { get; set; }

        public TaskFsmEvent(string name)
        {
            TimeStamp = DateTime.Now;
            Name = name;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the Position object with the source.
        /// </summary>
        public TaskFsmEvent Clone ()
        {
            return (TaskFsmEvent) this.MemberwiseClone();
        }
    }
}
