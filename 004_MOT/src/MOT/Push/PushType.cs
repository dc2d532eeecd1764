/*
 * Numeric push types, spaced by ten up to 80, with PushMessage at 100. Only WorkbasketChanged and
 * ResourceCalendarsChanged also have a bit in PushTypeFlag.
 */
namespace MOT.Push
{
    public enum PushType
    {
        GenericPoll                 = 10,
        TaskStatusChange            = 20,
        WorkbasketChanged           = 30,
        ResourceCalendarsChanged    = 40,
        ResourcePositionAsked       = 50,
        ResGroupAssignChanged       = 60,
        ResSubStatusChanged         = 70,
        TrackingStatusChanged       = 80,
        PushMessage                 = 100,
    }
}
