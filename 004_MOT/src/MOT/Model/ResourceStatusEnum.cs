/*
 * Resource status codes; the values are not declared in numeric order, since Working is 10 and
 * Suspended is 20.
 */
namespace MOT.Model
{

    public enum ResourceStatusEnum
    {
        Idle         = 0,
        Suspended    = 20,
        Working      = 10,
        Busy         = 30
    }
}
