namespace MOT.Communication.Datatypes.Report
{
    /// <summary>
    /// Request on the store tasks of a resource; its action types are the destination statuses
    /// (MReportTemplate.DestinationStatus) of the store steps: supply, unload and load. They lie
    /// above the task status codes, so they never meet a task status.
    /// </summary>
    public class ResourceTasksRequest
    {
        public enum ActionTypes
        {
            STORE_SUPPLY = 300,
            STORE_UNLOAD = 310,
            STORE_LOAD = 320
        }
    }
}
