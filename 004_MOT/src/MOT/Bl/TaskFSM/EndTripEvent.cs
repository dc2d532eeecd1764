/*
 * Task state-machine event "EndTrip", marked obsolete, carrying nothing beyond its name.
 */
using System;

namespace MOT.Bl.TaskFSM
{
    [Obsolete("Still in use at Privanix")]
    public class EndTripEvent : TaskFsmEvent
    {
        public const string NAME = "EndTrip";

        public EndTripEvent() : base(NAME)
        {
        }
    }
}
