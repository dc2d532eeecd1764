/*
 * Task status codes, mostly multiples of ten. Undefined and Any are negative, and TripEnded sits
 * at 145 between TripStarted and InWork.
 */
namespace MOT.ViewModel
{
    /// <summary>
    /// Represent the task unique statuses.
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// Undefined (-2) and Any (-1) lie below None (0), so a test such as status &gt; None
        /// leaves them out, while status &gt;= Undefined includes every member.
        /// </summary>
        Undefined   = -2,
        Any         = -1,
        None        = 0,
        New         = 10,
        Waiting     = 20,
        CustomerPending = 30,
        ReadyToClean = 40,
        Clean       = 50,
        Ready       = 60,
        Forwarded   = 70,
        Assigned    = 80,
        Acknowledged = 110,
        Rejected    = 120,
        Accepted    = 130,
        TripStarted = 140,
        TripEnded   = 145,
        InWork      = 150,
        OnHold      = 160,
        Restored    = 170,
        Completed   = 180,
        Canceled    = 190,
        Closed      = 200,
        Aborted     = 210,
        PreAssigned = 220,
        Pull        = 230,
        Parked      = 240,
        Offline     = 250
    }
}
