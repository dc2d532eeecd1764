/*
 * Exception raised by state-machine actions, carrying the flags Fatal and
 * AbortActionSequenceExecution. The message-only constructor sets both flags to false, while the
 * flag constructor defaults the abort flag to true.
 */
using System;

namespace MOT.Bl.TaskFSM.Exceptions
{
    public class FSMActionException : Exception
    {
        public bool Fatal { get; set; }
        public bool AbortActionSequenceExecution { get; set; }

        public FSMActionException(string message)
            : this(message, false, false)
	    {
	    }

        public FSMActionException(string message, bool fatal, bool abortSequenceExecution = true)
            : base(message)
        {
            Fatal = fatal; 
            AbortActionSequenceExecution = abortSequenceExecution;
        }

        public FSMActionException(string message, bool fatal, bool abortSequenceExecution, EvviRel.AppBase.MessageType msgType)
            : this(message, fatal, abortSequenceExecution)
        {
            // Stores the message type in Exception.Data, keyed by the MessageType type itself.
            Data.Add(typeof(EvviRel.AppBase.MessageType), msgType);
        }
    }
}
