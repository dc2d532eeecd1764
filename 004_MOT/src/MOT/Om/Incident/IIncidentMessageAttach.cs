namespace MOT.Om.Incident
{
    /// <summary>
    /// Attachment of an incident message; the client id is nullable for attachments not yet
    /// assigned one.
    /// </summary>
    public interface IIncidentMessageAttach
    {
        byte[] Body { get; set; }
        /// <summary>
        /// Read-only, derived from Body.
        /// </summary>
        string BodyBase64 { get; }
        int Cid { get; set; }
        long Id { get; set; }
        long? TempAttachClientId { get; set; }
        string Name { get; set; }
        bool IsImage { get; }
        /// <summary>
        /// Holds IIncidentMessageAttachmentType values stored as an int.
        /// </summary>
        int Type { get; set; }
        bool IsPlaying { get; set; }
    }

    /// <summary>
    /// Values start at 1, so a Type of 0 matches neither kind.
    /// </summary>
    public enum IIncidentMessageAttachmentType
    {
        /// <summary>
        /// Incident message attachment is photo.
        /// </summary>
        PHOTO = 1,

        /// <summary>
        /// Incident message attachment is audio.
        /// </summary>
        AUDIO = 2
    }
}
