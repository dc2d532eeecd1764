namespace MOT.Communication.Datatypes.Resource
{
    /// <summary>
    /// What a user notification leads to (QrUserNotifications.ACTIONTYPE): a plain message, or an
    /// absence, a reminder, a resource calendar entry or a task, which open in the calendar.
    /// </summary>
    public enum MNotificationActionType
    {
        Message = 10,
        Absence = 20,
        Remind = 30,
        Ressource = 40,
        Task = 50
    }
}
