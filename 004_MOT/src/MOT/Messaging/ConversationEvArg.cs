namespace MOT.Messaging
{
    /// <summary>
    /// A conversation that changed, as handed to the listeners of the conversation manager.
    /// </summary>
    public class ConversationEvArg
    {
        public ConversationEvArg(IConversation c)
        {
            C = c;
        }

        public IConversation C { get; private set; }
    }
}
