namespace MOT.Communication.Datatypes.Calendar
{
    /// <summary>
    /// Status codes of an absence request as the server sends them in QrAbsenceRequest.Status and
    /// MAbsenceRequestCalendarItem.Status (the same codes StatusLabel turns into text there).
    /// </summary>
    public enum MAbsenceRequestStatus
    {
        WAITING_APPROVAL = 1,
        ACCEPTED = 3,
        REJECTED = 4,
        OBSOLETE = 5
    }
}
