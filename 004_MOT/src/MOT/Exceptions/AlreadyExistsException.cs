using System;

namespace MOT.Exceptions
{
    /// <summary>
    /// Thrown when an item is added under a name that is taken already, e.g. a second transition of
    /// a state for the same event.
    /// </summary>
    public class AlreadyExistsException : Exception
    {
        public AlreadyExistsException(string type, string name)
            : base(type + " '" + name + "' already exists")
        {
        }
    }
}
