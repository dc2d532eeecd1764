/*
 * Approval decision for an item, stored as 0, 10 or 20.
 */
namespace MOT.Communication.Datatypes
{
    public enum ApprovalStatusType
    {
        NotDecided = 0,
        Approved = 10,
        Discarded = 20
    }
}
