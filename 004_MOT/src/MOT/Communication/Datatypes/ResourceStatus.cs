namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// Status codes of the resource (ResourceModel.Status, MResourceStatusSyncResult.Status), in
    /// the code space of MOT.Model.ResourceStatusEnum: an inactive resource has not started its
    /// day (Idle), one out of task is working with no task running, one going home is suspended,
    /// a dispatched one is busy on a task and a transited one is on its way between tasks.
    /// unknown marks a status not loaded yet.
    /// </summary>
    public static class ResourceStatus
    {
        public const int unknown = -1;
        public const int INACTIVE = 0;
        public const int OutOfTask = 10;
        public const int GOING_TO_HOME = 20;
        public const int Dispatched = 30;
        public const int Transited = 40;
    }

    /// <summary>
    /// Sub status of the resource (ResourceModel.SubStatus); the codes come from the server, only
    /// the value of a sub status not loaded yet is known here.
    /// </summary>
    public static class ResourceSubStatus
    {
        public const int unknown = -1;
    }

    /// <summary>
    /// Trip status of the resource (ResourceModel.TripStatus), whose codes are those of
    /// MOT.Model.ResourceTripStatusEnum; unknown marks a trip status not loaded yet.
    /// </summary>
    public static class TripStatus
    {
        public const int unknown = -1;
    }
}
