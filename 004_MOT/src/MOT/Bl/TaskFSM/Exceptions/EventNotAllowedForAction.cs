/*
 * Exception for an event that an action does not support; its message names both the event and the
 * action.
 */
using System;

namespace MOT.Bl.TaskFSM.Exceptions
{
    public class EventNotAllowedForAction : Exception
    {

        public EventNotAllowedForAction(string actionName, string eventName) 
            : base("Event " + eventName + " is not supported by the action " + actionName)
        {
        }
    }
}
