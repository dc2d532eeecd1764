namespace MOT.Messaging
{
    /// <summary>
    /// Read state of a conversation item as its FEEDBACK field holds it: 0 until the item is read
    /// (ConversationManager sets 10 when it marks items read).
    /// </summary>
    public enum FeedbackCodeEnum
    {
        UNREAD = 0
    }
}
