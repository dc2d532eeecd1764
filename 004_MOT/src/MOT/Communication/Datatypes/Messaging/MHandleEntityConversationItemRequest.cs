/*
 * Reports the user's reaction to one conversation item: the item's long id, an integer feedback
 * code and the time of the reaction, each written through SetProperty.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Messaging
{
    /// <summary>
    /// The feedback of the user on a message of a conversation (10: read).
    /// </summary>
    public class MHandleEntityConversationItemRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.messaging.MHandleEntityConversationItemRequest";
        }

        private long _EntityConversationItemId;

        public long EntityConversationItemId
        {
            get => _EntityConversationItemId;
            set => SetProperty(ref _EntityConversationItemId, value);
        }

        /// <summary>
        /// Not restricted to known codes; an instance whose Feedback was never set carries 0, not
        /// the read code.
        /// </summary>
        private int _Feedback;

        public int Feedback
        {
            get => _Feedback;
            set => SetProperty(ref _Feedback, value);
        }

        /// <summary>
        /// A DateTime, not nullable, so leaving it unset yields DateTime.MinValue.
        /// </summary>
        private DateTime _Timestamp;

        public DateTime Timestamp
        {
            get => _Timestamp;
            set => SetProperty(ref _Timestamp, value);
        }
    }
}
