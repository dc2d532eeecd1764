/*
 * Combinable flags: 0 means no flag is set, and 3 means both flags are set.
 */
using System;

namespace MOT.Push
{
    [Flags]
    public enum PushTypeFlag
    {
        None = 0,
        WorkbasketChanged = 1,
        ResourceCalendarsChanged = 2
    }
}
