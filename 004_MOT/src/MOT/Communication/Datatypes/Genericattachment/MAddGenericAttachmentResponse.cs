/*
 * Carries the reply to an attach request as a bindable IBean whose setters notify through
 * SetProperty.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Genericattachment
{
    /// <summary>
    /// The attachment that the server made of a temporary attachment.
    /// </summary>
    public class MAddGenericAttachmentResponse : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.genericattachment.MAddGenericAttachmentResponse";
        }

        /// <summary>
        /// A long, matching TempAttachId in the request.
        /// </summary>
        private long _AttachId;

        public long AttachId
        {
            get => _AttachId;
            set => SetProperty(ref _AttachId, value);
        }

        /// <summary>
        /// Kept as a string, unlike the numeric AttachId, and this class does not relate the two.
        /// </summary>
        private string _AttachHid;

        public string AttachHid
        {
            get => _AttachHid;
            set => SetProperty(ref _AttachHid, value);
        }

        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }
    }
}
