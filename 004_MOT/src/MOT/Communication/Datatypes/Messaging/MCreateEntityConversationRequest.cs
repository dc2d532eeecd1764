/*
 * Asks for a new conversation by two integer codes, a status and a conversation type, plus a time,
 * and carries no conversation id. The codes are plain ints with no range check here, so any value
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Messaging
{
    /// <summary>
    /// Asks the server to open a conversation of a type, in a status.
    /// </summary>
    public class MCreateEntityConversationRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.messaging.MCreateEntityConversationRequest";
        }

        private int _Status;

        public int Status
        {
            get => _Status;
            set => SetProperty(ref _Status, value);
        }

        private int _ConversationType;

        public int ConversationType
        {
            get => _ConversationType;
            set => SetProperty(ref _ConversationType, value);
        }

        /// <summary>
        /// Defaults to DateTime.MinValue when never set.
        /// </summary>
        private DateTime _Timestamp;

        public DateTime Timestamp
        {
            get => _Timestamp;
            set => SetProperty(ref _Timestamp, value);
        }
    }
}
