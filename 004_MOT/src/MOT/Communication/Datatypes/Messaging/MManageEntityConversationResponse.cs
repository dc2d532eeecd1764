/*
 * Holds only the id of the conversation the server acted on, a long written through SetProperty.
 * It reads 0 until the server's value is set, and the type adds no other state or checks.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Messaging
{
    /// <summary>
    /// The conversation that the server created or changed.
    /// </summary>
    public class MManageEntityConversationResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.messaging.MManageEntityConversationResponse";
        }

        private long _EntityConversationId;

        public long EntityConversationId
        {
            get => _EntityConversationId;
            set => SetProperty(ref _EntityConversationId, value);
        }
    }
}
