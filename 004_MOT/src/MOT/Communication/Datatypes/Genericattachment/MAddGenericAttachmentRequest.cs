/*
 * Holds the fields of an attach request as a bindable IBean, with change notification on each
 * setter and the Java class name it is paired with.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Genericattachment
{
    /// <summary>
    /// Asks the server to attach an uploaded temporary attachment (TempAttachId) to an owner.
    /// </summary>
    public class MAddGenericAttachmentRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.genericattachment.MAddGenericAttachmentRequest";
        }

        /// <summary>
        /// A long, unlike the int owner ids, so values beyond the int range fit.
        /// </summary>
        private long _TempAttachId;

        public long TempAttachId
        {
            get => _TempAttachId;
            set => SetProperty(ref _TempAttachId, value);
        }

        private string _AttachmentTypeName;

        public string AttachmentTypeName
        {
            get => _AttachmentTypeName;
            set => SetProperty(ref _AttachmentTypeName, value);
        }

        /// <summary>
        /// OwnerCid and OwnerId together identify the owner, and both default to 0 when unset.
        /// </summary>
        private int _OwnerCid;

        public int OwnerCid
        {
            get => _OwnerCid;
            set => SetProperty(ref _OwnerCid, value);
        }

        private int _OwnerId;

        public int OwnerId
        {
            get => _OwnerId;
            set => SetProperty(ref _OwnerId, value);
        }

        /// <summary>
        /// A string that defaults to null and gets no check here.
        /// </summary>
        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }
    }
}
