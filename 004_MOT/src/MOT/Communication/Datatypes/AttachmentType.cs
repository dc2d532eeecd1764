namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// Attachment type codes (MAttachment.AttachmentType, MMlogisticsAlertAttach.Type) that the
    /// app treats specially: a URL (link) attachment has no body and opens in the browser, a voice
    /// attachment keeps its file name without extension. Other codes come from the attachment
    /// type list of the server.
    /// </summary>
    public static class AttachmentType
    {
        public const int URL = 30;
        public const int Voice = 40;
    }
}
