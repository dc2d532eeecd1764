using MOT.Bl.TaskFSM.Exceptions;

namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Такой transition не возможен для дочерней задачи
    /// </summary>
    public class TransitionNotAllowedForChildException : FSMActionException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionNotAllowedForChildException"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <param name="fatal">if set to <c>true</c> [fatal].</param>
        /// <param name="abortSequenceExecution">if set to <c>true</c> [abort sequence execution].</param>
        public TransitionNotAllowedForChildException(string msg, bool fatal = true, bool abortSequenceExecution = true) : base(msg, fatal, abortSequenceExecution)
        {
        }
    }
}
