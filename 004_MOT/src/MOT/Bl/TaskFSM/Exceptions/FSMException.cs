/*
 * General state-machine exception with a message and, optionally, the exception that caused it.
 */
using System;

namespace MOT.Bl.TaskFSM.Exceptions
{
    public class FSMException : Exception
    {
        public FSMException(string message)
            : base(message)
	    {
	    }

        public FSMException(string message, Exception e)
            : base(message, e)
	    {
	    }
    }
}
