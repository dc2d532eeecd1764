namespace MOT.Messaging.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Tells the listeners of a conversation storage which conversations were written.
    /// </summary>
    public class ConversationStorageEventArgs : EventArgs
    {
        public ConversationStorageEventArgs(IEnumerable<IConversation> conversations)
        {
            ConversationsEvArg = conversations.Select(c => new ConversationEvArg(c)).ToList();
        }

        public List<ConversationEvArg> ConversationsEvArg { get; private set; }

        public bool AnyData => ConversationsEvArg.Count > 0;
    }
}
