/*
 * Carries one new message for an existing conversation: the conversation id, the text, the time it
 * was written and, for a reply, the id of the item it answers. Every property writes through
 * SetProperty of the base class.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Messaging
{
    /// <summary>
    /// A message sent in a conversation, possibly as reply to another message.
    /// </summary>
    public class MCreateEntityConversationItemRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.messaging.MCreateEntityConversationItemRequest";
        }

        private long _EntityConversationId;

        public long EntityConversationId
        {
            get => _EntityConversationId;
            set => SetProperty(ref _EntityConversationId, value);
        }

        private string _MessageText;

        public string MessageText
        {
            get => _MessageText;
            set => SetProperty(ref _MessageText, value);
        }

        /// <summary>
        /// Not nullable, so an unset timestamp reads as DateTime.MinValue rather than being absent;
        /// set it before the request is sent.
        /// </summary>
        private DateTime _Timestamp;

        public DateTime Timestamp
        {
            get => _Timestamp;
            set => SetProperty(ref _Timestamp, value);
        }

        /// <summary>
        /// Null means the message answers nothing; a value is taken as given, with no check that
        /// the item exists.
        /// </summary>
        private long? _ReplyTo;

        public long? ReplyTo
        {
            get => _ReplyTo;
            set => SetProperty(ref _ReplyTo, value);
        }
    }
}
